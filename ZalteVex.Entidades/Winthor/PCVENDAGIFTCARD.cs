/*
 * Holds one gift card sale row. Data is the only non-nullable column, so it reads
 * DateTime.MinValue until set, and the numbers are all nullable.
 */
using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Gift card sales, in the ERP.
    /// </summary>
    public class PCVENDAGIFTCARD : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Numpedecf { get; set; }
        public decimal? Codfunccx { get; set; }
        public decimal? Numcaixa { get; set; }
        public string Numserieequip { get; set; }
        /// <summary>
        /// Unlike PCRECFATURA, the identifying numbers here are nullable, but the date is still
        /// required in the type.
        /// </summary>
        public DateTime Data { get; set; }
        public string Numgiftcard { get; set; }
        public decimal? Numtransvenda { get; set; }
    }
}
