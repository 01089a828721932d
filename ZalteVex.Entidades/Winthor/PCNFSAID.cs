/*
 * Holds one outgoing invoice row: two nullable decimals, Numped and Numtransvenda, plus the record
 * identification.
 */
namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Outgoing invoices.
    /// </summary>
    public class PCNFSAID : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Numped { get; set; }
        public decimal? Numtransvenda { get; set; }
    }
}
