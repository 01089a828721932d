/*
 * One checkout log row, which the single-table refresh screen updates through AtualizarPCLOGCAIXA.
 */
using System;

namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// Event log of the checkouts.
    /// </summary>
    public class PCLOGCAIXA : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        /// <summary>
        /// Numseq may be null, while Numcaixa and Data default to 0 and DateTime.MinValue.
        /// </summary>
        public decimal? Numseq { get; set; }
        public decimal Numcaixa { get; set; }
        public DateTime Data { get; set; }
        public string Exportado { get; set; }
    }
}
