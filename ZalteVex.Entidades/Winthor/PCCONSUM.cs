/*
 * Maps a row of table PCCONSUM; its columns are all strings or decimal?, so each starts null.
 */
namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// ERP-wide parameters.
    /// </summary>
    public class PCCONSUM : IEntidade
    {
        /// <summary>
        /// Null on an instance built with new until something sets it, so such an instance names no
        /// row for an update to find.
        /// </summary>
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Numregiaopadrao { get; set; }
        public string Calculacustoentpa { get; set; }
        public decimal? Codcontcli { get; set; }
        public decimal? Proxnumtransent { get; set; }
        public decimal? Proxnumtransvenda { get; set; }
        public string Usanumcarvendabalcao { get; set; }
        public decimal? Vltarifa { get; set; }
        public decimal? Codcontarebaixacmv { get; set; }
    }
}
