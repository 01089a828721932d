namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Sales representatives (RCA) with their order counter and balance.
    /// </summary>
    public class PCUSUARI : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Codusur { get; set; }
        public decimal? Proxnumped { get; set; }
        public string Codfilial { get; set; }
        public decimal? Vlcorrente { get; set; }
    }
}
