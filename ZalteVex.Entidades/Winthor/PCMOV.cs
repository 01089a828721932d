/*
 * Maps a row of table PCMOV, one property per upper-cased column. Every column except Codfunclanc
 * and Numtransent also exists on PCMOVPREFAT with the same type, save Dtmov, which is nullable
 * here and a plain DateTime there.
 */
using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Stock movements.
    /// </summary>
    public class PCMOV : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        /// <summary>
        /// Codauxiliar is decimal? here as on PCABASTEMB, PCCONTROLEVASILHAMEEMB and PCMOVPREFAT.
        /// </summary>
        public decimal? Codauxiliar { get; set; }
        public decimal? Codcli { get; set; }
        public string Codfilial { get; set; }
        public string Codfilialnf { get; set; }
        public string Codfilialretira { get; set; }
        public decimal? Codfiscal { get; set; }
        public decimal? Codfornec { get; set; }
        public decimal? Codfunclanc { get; set; }
        public string Codoper { get; set; }
        /// <summary>
        /// Codprod is the only non-nullable number, holding 0 until set.
        /// </summary>
        public decimal Codprod { get; set; }
        public decimal? Codst { get; set; }
        public decimal? Custocont { get; set; }
        public decimal? Custofin { get; set; }
        public decimal? Custoreal { get; set; }
        public decimal? Custoultent { get; set; }
        public DateTime? Dtmov { get; set; }
        public string Geraicmslivrofiscal { get; set; }
        public string Movestoquecontabil { get; set; }
        public string Movestoquegerencial { get; set; }
        public decimal? Numcar { get; set; }
        public decimal? Numnota { get; set; }
        public decimal? Numped { get; set; }
        public decimal? Numseq { get; set; }
        public decimal? Numtransent { get; set; }
        public decimal? Numtransitem { get; set; }
        public decimal? Numtransvenda { get; set; }
        public decimal? Punit { get; set; }
        public decimal? Punitcont { get; set; }
        /// <summary>
        /// Qt, Qtcont, Punit and Punitcont are decimal?, so Qtcont * Punitcont evaluates to null in
        /// C# when either factor is null.
        /// </summary>
        public decimal? Qt { get; set; }
        public decimal? Qtcont { get; set; }
        public string Status { get; set; }
        public string Tipoitem { get; set; }
    }
}
