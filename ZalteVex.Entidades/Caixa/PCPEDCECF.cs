/*
 * Holds one checkout sale header, the table the single-table refresh screen updates through
 * AtualizarVendas. Every other type here is a nullable value or a string, so each column may be
 * absent.
 */
using System;

namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// Sales (receipt headers) of the checkouts.
    /// </summary>
    public class PCPEDCECF : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        /// <summary>
        /// Numpedecf, Codfunccx, Numcaixa and Data are the only value types that cannot be null. An
        /// unset one reads as 0 or DateTime.MinValue rather than null.
        /// </summary>
        public decimal Numpedecf { get; set; }
        public decimal Codfunccx { get; set; }
        public decimal Numcaixa { get; set; }
        public string Numserieequip { get; set; }
        public string Codfilial { get; set; }
        public DateTime Data { get; set; }
        public string Posicao { get; set; }
        public string Exportado { get; set; }
        public DateTime? Dtexportacao { get; set; }
        /// <summary>
        /// Tipoemissao is a string, so comparisons against it are text comparisons and are case and
        /// space sensitive.
        /// </summary>
        public string Tipoemissao { get; set; }
        public string Protocolonfce { get; set; }
        public string Contingenciaservidor { get; set; }
        public string Versaorotina { get; set; }
        public string Chavenfce { get; set; }
        public string Cnpjintermediador { get; set; }
        public decimal? Codcli { get; set; }
        public string Codcob { get; set; }
        public decimal? Codplpag { get; set; }
        public decimal? Codpraca { get; set; }
        public decimal? Codsupervisor { get; set; }
        public decimal? Codusur { get; set; }
        public decimal? Condvenda { get; set; }
        public string Descintermediador { get; set; }
        public string Docemissao { get; set; }
        /// <summary>
        /// Dtmovimentocx is a separate, nullable date from Data, so a row may carry a sale date
        /// without a cash-movement date.
        /// </summary>
        public DateTime? Dtmovimentocx { get; set; }
        public string Emaildest { get; set; }
        public string Entrega { get; set; }
        public string Faturanotaservfat { get; set; }
        /// <summary>
        /// The coupon time is kept as text, apart from Data, so it is not parsed or checked here.
        /// </summary>
        public string Horacupom { get; set; }
        public string Idtipopresenca { get; set; }
        public string Importado { get; set; }
        public string Indicadoracrescimo { get; set; }
        public string Indicadordesconto { get; set; }
        public string Md5listaarq { get; set; }
        public decimal? Numcar { get; set; }
        public decimal? Numcupom { get; set; }
        public decimal? Numfechamentomovcx { get; set; }
        public decimal? Numorca { get; set; }
        public decimal? Numped { get; set; }
        public decimal? Numregiao { get; set; }
        public decimal? Numtransvenda { get; set; }
        public string Serieecf { get; set; }
        public decimal? Taxaentrega { get; set; }
        public string Tipomovccrca { get; set; }
        public string Usacredrca { get; set; }
        public string Usadebcredrca { get; set; }
        public string Vendanfseried { get; set; }
        public string Versaofaturamento { get; set; }
        public string Versaominfaturamento { get; set; }
        /// <summary>
        /// The money fields are decimal?, and the lifted + gives null when either side is null. For
        /// example, Vltotal 10.00 plus a null Vlfrete yields null, not 10.00, so code that adds
        /// them must choose what null counts as.
        /// </summary>
        public decimal? Vlatend { get; set; }
        public decimal? Vlsubtotal { get; set; }
        public decimal? Vltotal { get; set; }
        public decimal? Vltributos { get; set; }
        public decimal? Vltabela { get; set; }
        public decimal? Vldesconto { get; set; }
        public decimal? Vloutrasdesp { get; set; }
        public decimal? Vlfrete { get; set; }
        public decimal? Vlcustofin { get; set; }
        public decimal? Vlcustoreal { get; set; }
        public decimal? Vlcustocont { get; set; }
        public decimal? Vlcustorep { get; set; }
        public string Tipovenda { get; set; }
        public decimal? Codemitente { get; set; }
        public string Obs { get; set; }
        public DateTime? Dtentrega { get; set; }
        public decimal? Totpeso { get; set; }
        public decimal? Totvolume { get; set; }
        public decimal? Prazomedio { get; set; }
    }
}
