/*
 * Maps a row of table PCLOGFATVAREJO, one property per upper-cased column.
 */
using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Log of packages whose import found inconsistencies.
    /// </summary>
    public class PCLOGFATVAREJO : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        /// <summary>
        /// Numlog is the only non-nullable column, so an instance built without it carries 0.
        /// </summary>
        public decimal Numlog { get; set; }
        public decimal? Numcaixa { get; set; }
        public DateTime? Data { get; set; }
        public string Arquivo { get; set; }
        public string Detalhes { get; set; }
        public decimal? Numpedecf { get; set; }
        public string Tipo { get; set; }
    }
}
