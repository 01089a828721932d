/*
 * One NFC-e complement row, which the single-table refresh screen updates through
 * AtualizarComplementoNFCE.
 */
using System;

namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// NFC-e complements of the checkout sales.
    /// </summary>
    public class PCCOMPLEMENTONFCE : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Numpedecf { get; set; }
        /// <summary>
        /// These are value types, so an unset value reads as 0 and DateTime.MinValue.
        /// </summary>
        public decimal Numcaixa { get; set; }
        public DateTime Data { get; set; }
        public decimal? Codstatus { get; set; }
        public string Exportado { get; set; }
    }
}
