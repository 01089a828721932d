/*
 * Maps a row of table PCRECARGACEL and, being an IEntidade class of the Caixa namespace, is one of
 * the types PropagadorDeEntidade.ObterEntidades lists in name order.
 */
using System;

namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// Mobile top-up sales of the checkouts.
    /// </summary>
    public class PCRECARGACEL : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        /// <summary>
        /// Numpedecf and Numcaixa are the only non-nullable numbers and hold 0 on a new instance;
        /// the rest are decimal? and may be null.
        /// </summary>
        public decimal Numpedecf { get; set; }
        public decimal? Codfunccx { get; set; }
        public decimal Numcaixa { get; set; }
        public string Numserieequip { get; set; }
        public DateTime? Data { get; set; }
        public string Exportado { get; set; }
        public DateTime? Dtexportacao { get; set; }
        public string Codfilial { get; set; }
        public decimal? Codoperrecargacel { get; set; }
        public decimal? Nsu { get; set; }
        public decimal? Numtransvenda { get; set; }
        public string Operadora { get; set; }
        public decimal? Recnum { get; set; }
        public decimal? Valor { get; set; }
    }
}
