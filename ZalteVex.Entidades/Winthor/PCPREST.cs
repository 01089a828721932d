/*
 * Holds one installment row. Codcli is a plain decimal and starts at 0, while Numcar, Numped,
 * Numtransvenda, the amounts and both dates are nullable. Prest is a string, so installment labels
 * are kept as text.
 */
using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Installments (accounts receivable).
    /// </summary>
    public class PCPREST : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Numcar { get; set; }
        public decimal? Numped { get; set; }
        public decimal? Numtransvenda { get; set; }
        public string Prest { get; set; }
        /// <summary>
        /// Not nullable here, unlike PCPEDC.Codcli and PCNFSAIDPREFAT.Codcli, so a null source
        /// value must be resolved before assignment.
        /// </summary>
        public decimal Codcli { get; set; }
        public string Codcob { get; set; }
        public decimal? Codusur2 { get; set; }
        public decimal? Hubnumcaixapadrao { get; set; }
        public decimal? Valor { get; set; }
        public decimal? Vltxboleto { get; set; }
        public string Codfilial { get; set; }
        public DateTime? Dtemissao { get; set; }
        public DateTime? Dtvenc { get; set; }
    }
}
