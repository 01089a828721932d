/*
 * One Z reduction row, which the single-table refresh screen updates through AtualizarReducao.
 */
using System;

namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// Day-end (Z) reductions of the checkouts.
    /// </summary>
    public class PCCUPOMFISCALZ : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        /// <summary>
        /// Only this number and Dtexportacao may be null. Numecf and Dtemissao hold 0 and
        /// DateTime.MinValue when unset.
        /// </summary>
        public decimal? Numreducaoz { get; set; }
        public decimal Numecf { get; set; }
        public string Codfilial { get; set; }
        public DateTime Dtemissao { get; set; }
        public string Exportado { get; set; }
        public DateTime? Dtexportacao { get; set; }
    }
}
