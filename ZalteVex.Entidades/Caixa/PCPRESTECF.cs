/*
 * Maps a row of table PCPRESTECF, one property per upper-cased column, and as an IEntidade class
 * of the Caixa namespace it is one of the types PropagadorDeEntidade.ObterEntidades lists.
 */
using System;

namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// Installments of checkout sales.
    /// </summary>
    public class PCPRESTECF : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        /// <summary>
        /// Codcli is a plain decimal, so a new instance holds 0 rather than null; every other
        /// numeric column here is decimal? and can be null.
        /// </summary>
        public decimal Codcli { get; set; }
        public string Codcob { get; set; }
        public decimal? Codfunccheckout { get; set; }
        public decimal? Codusur2 { get; set; }
        public decimal? Hubnumcaixapadrao { get; set; }
        public decimal? Numcar { get; set; }
        public decimal? Numped { get; set; }
        public decimal? Numtransvenda { get; set; }
        public string Prestecf { get; set; }
        public decimal? Valor { get; set; }
        public decimal? Vltxboleto { get; set; }
        public string Codfilial { get; set; }
        public DateTime? Dtemissao { get; set; }
        public DateTime? Dtvenc { get; set; }
    }
}
