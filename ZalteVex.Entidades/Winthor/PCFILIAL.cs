/*
 * Maps a row of table PCFILIAL; all its columns are strings or decimal?, so a new instance holds
 * null in each.
 */
namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Branch of the company.
    /// </summary>
    public class PCFILIAL : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }
        public string Codigo { get; set; }
        public string Razaosocial { get; set; }
        public string Controlenfeporserie { get; set; }
        public string Gerarnsu { get; set; }
        public decimal? Numidf { get; set; }
        public decimal? Proxnsu { get; set; }
        public decimal? Proxnumnota { get; set; }
        public string Serienfe { get; set; }
        public string Uf { get; set; }
        public string Utilizanfe { get; set; }
        /// <summary>
        /// This property reads column UTILIZARECALCULOSTCHECKOUT; renaming any property here
        /// renames the column it maps to.
        /// </summary>
        public string Utilizarecalculostcheckout { get; set; }
        public decimal? Codcli { get; set; }
        public decimal? Codfornec { get; set; }
    }
}
