namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Client activity (line of business).
    /// </summary>
    public class PCATIVI : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public string Atacadista { get; set; }
        public decimal? Codativ { get; set; }
    }
}
