/*
 * Maps a row of table PCEST, each property to the column of its upper-cased name, e.g.
 * Vlcustomesreal to VLCUSTOMESREAL; apart from Codprod every number and date is nullable.
 */
using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Stock of a product in a branch, with its costs and sales totals.
    /// </summary>
    public class PCEST : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Aliqicms1 { get; set; }
        public string Assinatura { get; set; }
        public string Codfilial { get; set; }
        /// <summary>
        /// Codprod holds 0 until set; it is a plain decimal here as in PCMOV and PCMOVPREFAT, but
        /// decimal? in PCAPLICVERBAI and PCGERAICMSLIVROFISCALSAIDA.
        /// </summary>
        public decimal Codprod { get; set; }
        public decimal? Custocont { get; set; }
        public decimal? Custofin { get; set; }
        public decimal? Custoreal { get; set; }
        public decimal? Custorep { get; set; }
        public decimal? Custoultent { get; set; }
        public DateTime? Dtultsaida { get; set; }
        public decimal? Numtransentultent { get; set; }
        public decimal? Perfcpstret { get; set; }
        /// <summary>
        /// Qtestger and the sales totals are decimal?, so Qtvenddia + 1 evaluates to null in C#
        /// while Qtvenddia is null.
        /// </summary>
        public decimal? Qtestger { get; set; }
        public decimal? Qtvenddia { get; set; }
        public decimal? Qtvendmes { get; set; }
        public decimal? Qtvendsemana { get; set; }
        public decimal? Vlcustodiafin { get; set; }
        public decimal? Vlcustodiareal { get; set; }
        public decimal? Vlcustomesfin { get; set; }
        public decimal? Vlcustomesreal { get; set; }
        public decimal? Vlvenddia { get; set; }
        public decimal? Vlvenddiareal { get; set; }
        public decimal? Vlvendmes { get; set; }
        public decimal? Vlvendmesreal { get; set; }
        public decimal? Numtransultentst { get; set; }
    }
}
