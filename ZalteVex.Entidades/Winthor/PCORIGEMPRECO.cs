namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Origin of the price of order items.
    /// </summary>
    public class PCORIGEMPRECO : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Numped { get; set; }
    }
}
