namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// Origin of the price of checkout sale items.
    /// </summary>
    public class PCORIGEMPRECOECF : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Numped { get; set; }
    }
}
