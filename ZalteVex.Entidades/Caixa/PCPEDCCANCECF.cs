/*
 * One cancelled-sale row, which the single-table refresh screen updates through
 * AtualizarCancelamento.
 */
using System;

namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// Cancelled sales of the checkouts.
    /// </summary>
    public class PCPEDCCANCECF : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        /// <summary>
        /// These fields share name and type with PCPEDCECF, but this class has no Codfilial.
        /// </summary>
        public decimal Numpedecf { get; set; }
        public decimal Codfunccx { get; set; }
        public decimal Numcaixa { get; set; }
        public string Numserieequip { get; set; }
        public DateTime Data { get; set; }
        public string Exportado { get; set; }
        public DateTime? Dtexportacao { get; set; }
    }
}
