/*
 * Maps a row of table PCVALECXECF; ObterEntidades lists it with the other Caixa entities.
 */
using System;

namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// Cash vouchers (withdrawals) of the checkouts.
    /// </summary>
    public class PCVALECXECF : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal Numvale { get; set; }
        public decimal Numcaixa { get; set; }
        /// <summary>
        /// Dtlanc, unlike Dtexportacao, is not nullable and holds DateTime.MinValue until set.
        /// </summary>
        public DateTime Dtlanc { get; set; }
        public string Exportado { get; set; }
        public DateTime? Dtexportacao { get; set; }
    }
}
