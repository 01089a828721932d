namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Rules per branch: monitoring options and, for a store server ("LJ"), its database login.
    /// </summary>
    public class PCSERVIDORDELOJA : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public string Codfilial { get; set; }
        public string Exibircaixasmonitoramento { get; set; }
        public string Exibircaixasbloqueados { get; set; }
        public decimal? Percentualcritico { get; set; }
        public string Tipodeservidor { get; set; }
        public string Endereco { get; set; }
        public string Nomedoservico { get; set; }
        public string Usuariobanco { get; set; }
        public string Senhabanco { get; set; }
    }
}
