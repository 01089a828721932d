namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Production formula: raw materials of a finished product.
    /// </summary>
    public class PCFORMPROD : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Codauxiliarmp { get; set; }
        public decimal Codprodacab { get; set; }
        public decimal Codprodmp { get; set; }
        public decimal Qtprodmp { get; set; }
    }
}
