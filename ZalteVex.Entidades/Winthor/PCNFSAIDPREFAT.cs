/*
 * Carries one pre-invoice row as plain settable properties with no logic, so any value can be
 * assigned and nothing is checked. Numeric columns are decimal? and dates DateTime?, so an unset
 * column stays null rather than 0 or DateTime.MinValue, and the text columns also start as null.
 * Numped and Numtransvenda have the same names and types as in PCNFSAID and PCPRESTPREFAT, so
 * values copied between these classes need no conversion.
 */
using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Outgoing pre-invoices.
    /// </summary>
    public class PCNFSAIDPREFAT : IEntidade
    {
        /// <summary>
        /// A string with no initializer, so it is null until a caller sets it. Each entity class in
        /// this namespace declares it the same way.
        /// </summary>
        public string IdentificacaoDoRegistro { get; set; }

        public string Assinatura { get; set; }
        public string Atacadista { get; set; }
        public decimal? Bcst { get; set; }
        public decimal? Bcstgnre { get; set; }
        public decimal? Caixa { get; set; }
        public string Cgc { get; set; }
        public string Cliente { get; set; }
        public string Clientefontest { get; set; }
        public string Cnpjintermediador { get; set; }
        public decimal? Codatv1 { get; set; }
        /// <summary>
        /// Codcli and Codclinf are separate nullable columns, and nothing here keeps them equal.
        /// </summary>
        public decimal? Codcli { get; set; }
        public decimal? Codclinf { get; set; }
        public string Codcob { get; set; }
        public string Codcont { get; set; }
        public decimal? Codcontcli { get; set; }
        public decimal? Codcontrato { get; set; }
        public string Coddoc { get; set; }
        public decimal? Codemitente { get; set; }
        public decimal? Codemitentepedido { get; set; }
        public decimal? Codepto { get; set; }
        public string Codfilial { get; set; }
        public string Codfilialnf { get; set; }
        public decimal? Codfiscal { get; set; }
        public decimal? Codfornecfrete { get; set; }
        public decimal? Codibge { get; set; }
        public decimal? Codplpag { get; set; }
        public decimal? Codpraca { get; set; }
        public decimal? Codsupervisor { get; set; }
        /// <summary>
        /// Codusur through Codusur4 are four independent nullable slots. Any of them may be null
        /// while the others are set, and the same holds for Comissao through Comissao4 below.
        /// </summary>
        public decimal? Codusur { get; set; }
        public decimal? Codusur2 { get; set; }
        public decimal? Codusur3 { get; set; }
        public decimal? Codusur4 { get; set; }
        public decimal? Comissao { get; set; }
        public decimal? Comissao2 { get; set; }
        public decimal? Comissao3 { get; set; }
        public decimal? Comissao4 { get; set; }
        public decimal? Condvenda { get; set; }
        public string Consumidorfinal { get; set; }
        public string Contribuinte { get; set; }
        public string Descintermediador { get; set; }
        public string Descpais { get; set; }
        public string Docemissao { get; set; }
        /// <summary>
        /// None of the four dates is required, so a row may reach persistence with all of them
        /// null.
        /// </summary>
        public DateTime? Dtentrega { get; set; }
        public DateTime? Dtmovimentocx { get; set; }
        public DateTime? Dtnsu { get; set; }
        public DateTime? Dtsaida { get; set; }
        public string Emaildest { get; set; }
        public string Entrega { get; set; }
        public string Especie { get; set; }
        public string Finalidadenfe { get; set; }
        public string Fretedespacho { get; set; }
        public string Freteredespacho { get; set; }
        public decimal? Icmsretido { get; set; }
        public decimal? Icmsretidognre { get; set; }
        public decimal? Idparceiro { get; set; }
        public string Idtipopresenca { get; set; }
        public string Ie { get; set; }
        public string Ieent { get; set; }
        public string Indicadoracrescimo { get; set; }
        public string Indicadordesconto { get; set; }
        public string Md5listaarq { get; set; }
        public decimal? Nsu { get; set; }
        public decimal? Numcaixafiscal { get; set; }
        public decimal? Numcar { get; set; }
        public decimal? Numcupom { get; set; }
        public decimal? Numecf { get; set; }
        public decimal? Numfechamentomovcx { get; set; }
        public decimal? Numitens { get; set; }
        public decimal? Numnota { get; set; }
        public decimal? Numorca { get; set; }
        /// <summary>
        /// Nullable here but a plain decimal in PCPEDC. Assigning PCPEDC.Numped to this property
        /// converts implicitly, while going the other way needs .Value or a null check, which
        /// throws or must be handled when the value is null.
        /// </summary>
        public decimal? Numped { get; set; }
        public decimal? Numregiao { get; set; }
        public decimal? Numseq { get; set; }
        public decimal? Numseqmontagem { get; set; }
        public string Numserieequip { get; set; }
        public decimal? Numtransvenda { get; set; }
        public decimal? Numvias { get; set; }
        public decimal? Numvolume { get; set; }
        public string Obs { get; set; }
        public string Orgaopub { get; set; }
        public decimal? Prazoadicional { get; set; }
        public decimal? Prazomedio { get; set; }
        /// <summary>
        /// Text here, while PCPRESTPREFAT.Rotinalanc is decimal?, so moving a value between the two
        /// needs an explicit conversion.
        /// </summary>
        public string Rotinalanc { get; set; }
        public string Serie { get; set; }
        public string Serieecf { get; set; }
        public decimal? Stribut { get; set; }
        public decimal? Taxaentrega { get; set; }
        public string Tipofj { get; set; }
        public string Tipopresencaadquirinte { get; set; }
        public string Tipovenda { get; set; }
        public decimal? Totpeso { get; set; }
        public decimal? Totvolume { get; set; }
        /// <summary>
        /// Uidregistro is also a string in PCPEDC, so it can be copied across as is.
        /// </summary>
        public string Uidregistro { get; set; }
        public string Vendanfseried { get; set; }
        public decimal? Vlbaseipi { get; set; }
        public decimal? Vlcustocont { get; set; }
        public decimal? Vlcustofin { get; set; }
        public decimal? Vlcustoreal { get; set; }
        public decimal? Vlcustorep { get; set; }
        public decimal? Vldesconto { get; set; }
        public decimal? Vlfrete { get; set; }
        public decimal? Vlfretenf { get; set; }
        public decimal? Vlipi { get; set; }
        public decimal? Vliss { get; set; }
        public decimal? Vloutrasdesp { get; set; }
        public decimal? Vltabela { get; set; }
        /// <summary>
        /// Vltotal and Vltotger are separate nullable columns. Neither is derived from the other or
        /// from the value fields above, and each must be set on its own.
        /// </summary>
        public decimal? Vltotal { get; set; }
        public decimal? Vltotger { get; set; }
        public decimal? Vltributos { get; set; }
    }
}
