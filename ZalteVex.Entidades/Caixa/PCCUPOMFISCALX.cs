/*
 * One X reading row. Unlike the Z reduction, the single-table refresh screen does not offer it.
 */
using System;

namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// X readings of the checkouts.
    /// </summary>
    public class PCCUPOMFISCALX : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        /// <summary>
        /// Numecf and Data are not nullable, so they read 0 and DateTime.MinValue when unset.
        /// </summary>
        public decimal Numecf { get; set; }
        public string Codfilial { get; set; }
        public DateTime Data { get; set; }
        public string Exportado { get; set; }
        public DateTime? Dtexportacao { get; set; }
    }
}
