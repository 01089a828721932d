/*
 * Maps a row of table PCAUTORI, one property per upper-cased column such as NRAUTORIZACAO.
 */
namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Price authorisation of an order item.
    /// </summary>
    public class PCAUTORI : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        /// <summary>
        /// Every column is a string or decimal?, so a new instance holds null in each.
        /// </summary>
        public string Basecreddebrca { get; set; }
        public string Excedecota { get; set; }
        public decimal? Fimintervalo { get; set; }
        public string Geradebrca { get; set; }
        public decimal? Iniciointervalo { get; set; }
        public decimal? Nrautorizacao { get; set; }
        public string Obs { get; set; }
        public string Statusutiliz { get; set; }
    }
}
