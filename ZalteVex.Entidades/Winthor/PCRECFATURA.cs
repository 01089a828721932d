/*
 * Holds one bill payment row. Numpedecf, Codfunccx, Numcaixa and Data are non-nullable, so a new
 * instance has 0 in each number and DateTime.MinValue in Data until set.
 */
using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Bill payments taken at the checkouts, in the ERP.
    /// </summary>
    public class PCRECFATURA : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal Numpedecf { get; set; }
        public decimal Codfunccx { get; set; }
        public decimal Numcaixa { get; set; }
        public string Numserieequip { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so an unset value reads DateTime.MinValue, not null.
        /// </summary>
        public DateTime Data { get; set; }
        public string Codfilial { get; set; }
        public decimal? Codoperrecargacel { get; set; }
        public decimal? Numcupom { get; set; }
        public decimal? Numtransvenda { get; set; }
        public decimal? Valor { get; set; }
    }
}
