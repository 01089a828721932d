namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Tax bases of a pre-invoice per ICMS rate.
    /// </summary>
    public class PCNFBASEPREFAT : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Aliquota { get; set; }
        public decimal? Codcont { get; set; }
        public decimal? Numtransvenda { get; set; }
        public decimal Vlbase { get; set; }
        public decimal? Vlicms { get; set; }
    }
}
