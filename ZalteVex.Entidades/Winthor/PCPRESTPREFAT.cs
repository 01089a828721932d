/*
 * Holds one pre-invoice installment row as settable properties with no logic. Codcli is the only
 * non-nullable column, so it starts at 0 and every other number and date starts as null. The
 * columns shared with PCPREST have the same names and types, for example Numcar, Numped,
 * Numtransvenda, Prest, Valor, Vltxboleto and Dtvenc, so those values copy across without
 * conversion.
 */
using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Installments of pre-invoices.
    /// </summary>
    public class PCPRESTPREFAT : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public string Boleto { get; set; }
        public decimal? Codbaixa { get; set; }
        public decimal? Codfunccxmot { get; set; }
        public decimal? Codusur2 { get; set; }
        public DateTime? Dtbaixa { get; set; }
        public DateTime? Dtcxmot { get; set; }
        public DateTime? Dtemissao { get; set; }
        public DateTime? Dtemissaoorig { get; set; }
        public DateTime? Dtfecha { get; set; }
        public DateTime? Dtpag { get; set; }
        public DateTime? Dtultalter { get; set; }
        public decimal? Duplic { get; set; }
        public decimal? Hubnumcaixapadrao { get; set; }
        public decimal? Numcar { get; set; }
        public decimal? Numped { get; set; }
        public decimal? Numtransvenda { get; set; }
        public string Operacao { get; set; }
        public decimal? Percom { get; set; }
        public string Prest { get; set; }
        /// <summary>
        /// Rotinalanc is decimal? here but a string in PCNFSAIDPREFAT, so copying between them
        /// needs a conversion.
        /// </summary>
        public decimal? Rotinalanc { get; set; }
        public string Somatxboleto { get; set; }
        public string Status { get; set; }
        public decimal? Valor { get; set; }
        public decimal? Valorliqcom { get; set; }
        public decimal? Vltxboleto { get; set; }
        public decimal? Vpago { get; set; }
        public string Codcob { get; set; }
        /// <summary>
        /// A plain decimal, so a missing client reads 0 rather than null.
        /// </summary>
        public decimal Codcli { get; set; }
        public string Codfilial { get; set; }
        public DateTime? Dtvenc { get; set; }
    }
}
