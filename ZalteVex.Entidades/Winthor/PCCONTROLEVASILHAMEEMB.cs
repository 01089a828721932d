/*
 * Maps a row of table PCCONTROLEVASILHAMEEMB, one property per upper-cased column.
 */
namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Returnable container control per package barcode.
    /// </summary>
    public class PCCONTROLEVASILHAMEEMB : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Codauxiliar { get; set; }
        public decimal? Codcontrole { get; set; }
        public string Codfilial { get; set; }
        public decimal? Codvasilhame { get; set; }
        public decimal? Matricula { get; set; }
        /// <summary>
        /// Qtentrada and Qtsaida are decimal?, so Qtentrada - Qtsaida is null in C# whenever either
        /// side is null.
        /// </summary>
        public decimal? Qtentrada { get; set; }
        public decimal? Qtsaida { get; set; }
        public string Vendido { get; set; }
    }
}
