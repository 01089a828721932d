namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Sales squares (delivery areas).
    /// </summary>
    public class PCPRACA : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Codpraca { get; set; }
    }
}
