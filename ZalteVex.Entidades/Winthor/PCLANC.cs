/*
 * Maps a row of table PCLANC; every column is a string or a nullable decimal or DateTime, so a new
 * instance holds null throughout.
 */
using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Financial entries (accounts payable).
    /// </summary>
    public class PCLANC : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Codconta { get; set; }
        public string Codfilial { get; set; }
        public decimal? Codfornec { get; set; }
        /// <summary>
        /// Dtcompetencia, Dtemissao, Dtlanc, Dtpagto and Dtvenc are plain auto-properties, each
        /// nullable on its own.
        /// </summary>
        public DateTime? Dtcompetencia { get; set; }
        public DateTime? Dtemissao { get; set; }
        public DateTime? Dtlanc { get; set; }
        public DateTime? Dtpagto { get; set; }
        public DateTime? Dtvenc { get; set; }
        public string Duplic { get; set; }
        public string Historico { get; set; }
        public string Indice { get; set; }
        public string Moeda { get; set; }
        public string Nfservico { get; set; }
        public string Nomefunc { get; set; }
        public decimal? Numnota { get; set; }
        public decimal? Recnum { get; set; }
        public string Tipolanc { get; set; }
        public string Tipoparceiro { get; set; }
        public decimal? Txperm { get; set; }
        /// <summary>
        /// Valor, Vpago and the Vlcsrf, Vlinss, Vlirrf and Vliss columns are independent decimal?
        /// properties, so a figure such as Valor - Vpago is null in C# if either is null.
        /// </summary>
        public decimal? Valor { get; set; }
        public decimal? Vlcsrf { get; set; }
        public decimal? Vlinss { get; set; }
        public decimal? Vlirrf { get; set; }
        public decimal? Vliss { get; set; }
        public decimal? Vpago { get; set; }
    }
}
