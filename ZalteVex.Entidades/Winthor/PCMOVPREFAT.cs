/*
 * Maps a row of table PCMOVPREFAT, each property to the column of its upper-cased name, e.g.
 * Percdesccofins to PERCDESCCOFINS. Codprod and Dtmov are its only non-nullable value types; every
 * other column is a string or a nullable decimal, so a new instance holds null in all of them,
 * with 0 and DateTime.MinValue in those two. Most of its columns share names and types with PCMOV.
 */
using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Pre-invoice stock movements.
    /// </summary>
    public class PCMOVPREFAT : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        /// <summary>
        /// Aliqicms1 also exists on PCEST as decimal?; Aliqicms2 is a separate column, ALIQICMS2.
        /// </summary>
        public decimal? Aliqicms1 { get; set; }
        public decimal? Aliqicms2 { get; set; }
        public decimal? Basebcr { get; set; }
        public decimal? Basedifaliquotas { get; set; }
        public decimal? Baseicms { get; set; }
        public decimal? Baseicmsbcr { get; set; }
        public decimal? Baseicst { get; set; }
        public string Brinde { get; set; }
        public decimal? Codauxiliar { get; set; }
        public decimal? Codcli { get; set; }
        public string Codecf { get; set; }
        public decimal? Codepto { get; set; }
        public string Codfilial { get; set; }
        public string Codfilialnf { get; set; }
        public string Codfilialretira { get; set; }
        /// <summary>
        /// Codfiscal is decimal? here but a string on PCDOCC, so matching the two needs a
        /// conversion between decimal and string.
        /// </summary>
        public decimal? Codfiscal { get; set; }
        public decimal? Codfornec { get; set; }
        public decimal? Codicmtab { get; set; }
        public string Codoper { get; set; }
        public decimal? Codplpag { get; set; }
        public decimal Codprod { get; set; }
        public decimal? Codprodprinc { get; set; }
        public decimal? Codsec { get; set; }
        public decimal? Codsittribpiscofins { get; set; }
        public decimal? Codst { get; set; }
        public decimal? Codusur { get; set; }
        /// <summary>
        /// Custocont, Custofin, Custoreal and Custoultent also exist on PCEST and PCMOV, and
        /// Custorep exists on PCEST, while Custofinest is only on this class; all are decimal?.
        /// </summary>
        public decimal? Custocont { get; set; }
        public decimal? Custofin { get; set; }
        public decimal? Custofinest { get; set; }
        public decimal? Custoreal { get; set; }
        public decimal? Custorep { get; set; }
        public decimal? Custoultent { get; set; }
        /// <summary>
        /// Dtmov holds DateTime.MinValue until set; assigning it from PCMOV's nullable Dtmov needs
        /// .Value, which throws when that one is null.
        /// </summary>
        public DateTime Dtmov { get; set; }
        public string Geraicmslivrofiscal { get; set; }
        /// <summary>
        /// Horalanc and Minutolanc are string columns, separate from the DateTime in Dtmov, and are
        /// read and written as text.
        /// </summary>
        public string Horalanc { get; set; }
        public decimal? Iva { get; set; }
        public string Minutolanc { get; set; }
        public string Movestoquecontabil { get; set; }
        public string Movestoquegerencial { get; set; }
        public decimal? Numcar { get; set; }
        /// <summary>
        /// Numidf has the same name and decimal? type as PCFILIAL.Numidf, and Numregiao has the
        /// same as PCCAIXA.Numregiao.
        /// </summary>
        public decimal? Numidf { get; set; }
        public string Numlote { get; set; }
        public decimal? Numnota { get; set; }
        public decimal? Numped { get; set; }
        public decimal? Numregiao { get; set; }
        public decimal? Numseq { get; set; }
        public decimal? Numtransentultent { get; set; }
        public decimal? Numtransitem { get; set; }
        public decimal? Numtransvenda { get; set; }
        public decimal? Numverbarebcmv { get; set; }
        public decimal? Pauta { get; set; }
        public decimal? Pbaserca { get; set; }
        public decimal? Percbasered { get; set; }
        public decimal? Percbaseredst { get; set; }
        /// <summary>
        /// The Perc columns are plain decimal? auto-properties, so any value, negative or over 100,
        /// is stored as given.
        /// </summary>
        public decimal? Percdesc { get; set; }
        public decimal? Percdesccofins { get; set; }
        public decimal? Percdescpis { get; set; }
        public decimal? Percdifaliquotas { get; set; }
        public decimal? Percicm { get; set; }
        public decimal? Percipi { get; set; }
        public decimal? Perciss { get; set; }
        public decimal? Percofins { get; set; }
        /// <summary>
        /// Percom through Percom4 are four independent columns: PERCOM, PERCOM2, PERCOM3 and
        /// PERCOM4.
        /// </summary>
        public decimal? Percom { get; set; }
        public decimal? Percom2 { get; set; }
        public decimal? Percom3 { get; set; }
        public decimal? Percom4 { get; set; }
        public decimal? Perdescisentoicms { get; set; }
        public decimal? Perpis { get; set; }
        public decimal? Ptabela { get; set; }
        public decimal? Punit { get; set; }
        public decimal? Punitcont { get; set; }
        /// <summary>
        /// Qt, Punit and the Vl columns are decimal?, so an expression such as Qt * Punit evaluates
        /// to null in C# when either is null.
        /// </summary>
        public decimal? Qt { get; set; }
        public decimal? Qtcont { get; set; }
        public decimal? Qtunitemb { get; set; }
        public string Rotinalanc { get; set; }
        public string Sittribut { get; set; }
        public decimal? St { get; set; }
        public string Status { get; set; }
        public decimal? Stbcr { get; set; }
        public string Tipoitem { get; set; }
        public string Tipomerc { get; set; }
        public string Truncaritem { get; set; }
        public decimal? Valorultent { get; set; }
        public decimal? Vlacrescrodape { get; set; }
        public decimal? Vlbaseipi { get; set; }
        public decimal? Vlcofins { get; set; }
        public decimal? Vldescfin { get; set; }
        public decimal? Vldescicmisencao { get; set; }
        public decimal? Vldesconto { get; set; }
        public decimal? Vldescreducaocofins { get; set; }
        public decimal? Vldescreducaopis { get; set; }
        public decimal? Vldescrodape { get; set; }
        public decimal? Vldescsuframa { get; set; }
        public decimal? Vldifaliquotas { get; set; }
        public decimal? Vlicmsbcr { get; set; }
        public decimal? Vlipi { get; set; }
        public decimal? Vliss { get; set; }
        public decimal? Vloutrasdesp { get; set; }
        public decimal? Vlpis { get; set; }
        public decimal? Vlverbacmv { get; set; }
    }
}
