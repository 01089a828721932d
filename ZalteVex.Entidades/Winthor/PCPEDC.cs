/*
 * Holds one order header row as settable properties with no logic. Numped is the only non-nullable
 * column, so a new instance already has Numped 0, while every other number and date starts as
 * null. Many column names and types match PCNFSAIDPREFAT, for example Codcli, Codplpag, Numcar and
 * Numtransvenda, so those values copy across without conversion.
 */
using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Orders (headers).
    /// </summary>
    public class PCPEDC : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public string Assinatura { get; set; }
        public string Chavenfce { get; set; }
        /// <summary>
        /// Codcli is nullable here, but PCPREST.Codcli and PCPRESTPREFAT.Codcli are plain decimals.
        /// Copying it there needs .Value, which throws if it is null.
        /// </summary>
        public decimal? Codcli { get; set; }
        public decimal? Codclinf { get; set; }
        public string Codcob { get; set; }
        public decimal? Codcontrato { get; set; }
        public decimal? Codemitente { get; set; }
        public decimal? Codepto { get; set; }
        public string Codfilial { get; set; }
        public string Codfilialnf { get; set; }
        public decimal? Codfornecfrete { get; set; }
        public decimal? Codfunccx { get; set; }
        public decimal? Codplpag { get; set; }
        public decimal? Codpraca { get; set; }
        public decimal? Codprofissional { get; set; }
        public decimal? Codsupervisor { get; set; }
        public decimal? Codusur { get; set; }
        public decimal? Codusur2 { get; set; }
        public decimal? Codusur3 { get; set; }
        public decimal? Codusur4 { get; set; }
        public decimal? Condvenda { get; set; }
        /// <summary>
        /// Data is nullable even though the header always has a Numped, so code reading it must
        /// handle null.
        /// </summary>
        public DateTime? Data { get; set; }
        public string Docemissao { get; set; }
        public DateTime? Dtentrega { get; set; }
        /// <summary>
        /// Dtfat is a DateTime?, while the hour and minute sit apart in Horafat and Minutofat as
        /// decimals. A full billing moment takes all three, and any of them may be null on its own.
        /// </summary>
        public DateTime? Dtfat { get; set; }
        public DateTime? Dtmovimentocx { get; set; }
        public string Fretedespacho { get; set; }
        public string Freteredespacho { get; set; }
        public decimal? Horafat { get; set; }
        public decimal? Idparceiro { get; set; }
        public decimal? Minutofat { get; set; }
        public decimal? Numcaixa { get; set; }
        public decimal? Numcaixafiscal { get; set; }
        public decimal? Numcar { get; set; }
        public decimal? Numcupom { get; set; }
        public decimal? Numecf { get; set; }
        public decimal? Numfechamentomovcx { get; set; }
        public decimal? Numitens { get; set; }
        /// <summary>
        /// Plain decimal, so an instance that was never set reads 0 rather than null. Assigning it
        /// to the decimal? Numped of PCPEDI, PCNFSAID or PCPREST converts implicitly.
        /// </summary>
        public decimal Numped { get; set; }
        public decimal? Numpedecf { get; set; }
        public decimal? Numseqentrega { get; set; }
        public decimal? Numseqmontagem { get; set; }
        public string Numserieequip { get; set; }
        public decimal? Numtransvenda { get; set; }
        public decimal? Numvolume { get; set; }
        public string Obs { get; set; }
        public string Origemped { get; set; }
        public string Posicao { get; set; }
        public decimal? Prazomedio { get; set; }
        public string Protocolonfce { get; set; }
        public string Serieecf { get; set; }
        public string Tipovenda { get; set; }
        public decimal? Totpeso { get; set; }
        public decimal? Totvolume { get; set; }
        public string Uidregistro { get; set; }
        /// <summary>
        /// Versaofaturamento and Versaorotina are free strings, and nothing here checks their
        /// format.
        /// </summary>
        public string Versaofaturamento { get; set; }
        public string Versaorotina { get; set; }
        public decimal? Vlatend { get; set; }
        public decimal? Vlcustocont { get; set; }
        public decimal? Vlcustofin { get; set; }
        public decimal? Vlcustoreal { get; set; }
        public decimal? Vlcustorep { get; set; }
        public decimal? Vldesconto { get; set; }
        public decimal? Vlfrete { get; set; }
        public decimal? Vlfretenf { get; set; }
        public decimal? Vloutrasdesp { get; set; }
        public decimal? Vlsubtotal { get; set; }
        public decimal? Vltabela { get; set; }
        public decimal? Vltotal { get; set; }
    }
}
