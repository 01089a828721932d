namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Tax bases of an invoice per ICMS rate.
    /// </summary>
    public class PCNFBASE : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Numtransvenda { get; set; }
    }
}
