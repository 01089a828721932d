namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Storefront sales per package barcode and branch.
    /// </summary>
    public class PCABASTEMB : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Codauxiliar { get; set; }
        public string Codfilial { get; set; }
        public decimal? Qtvenda { get; set; }
    }
}
