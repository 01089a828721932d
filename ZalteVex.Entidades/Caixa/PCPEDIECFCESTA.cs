/*
 * Holds one component line of a checkout sale item, nearly all of it as nullable decimals. The
 * single-table refresh screen does not offer this table.
 */
namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// Basket/kit components of checkout sale items.
    /// </summary>
    public class PCPEDIECFCESTA : IEntidade
    {
        /// <summary>
        /// IdentificacaoDoRegistro comes from IEntidade, as in every entity here.
        /// </summary>
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Aliqfcp { get; set; }
        public decimal? Aliqicms1 { get; set; }
        public decimal? Aliqicms2 { get; set; }
        public decimal? Aliqinternadest { get; set; }
        public decimal? Aliqinterorigpart { get; set; }
        public decimal? Basebcr { get; set; }
        public decimal? Baseicms { get; set; }
        public decimal? Baseicmsbcr { get; set; }
        public decimal? Baseicst { get; set; }
        public decimal? Baseipiecf { get; set; }
        /// <summary>
        /// Codauxiliar is a number here, while Codecf, Codfilial, Numserie and Sittribut are the
        /// class's only strings.
        /// </summary>
        public decimal? Codauxiliar { get; set; }
        public string Codecf { get; set; }
        public string Codfilial { get; set; }
        public decimal? Codfiscal { get; set; }
        public decimal? Codicmtab { get; set; }
        public decimal? Codmotivoicmsdesonerado { get; set; }
        /// <summary>
        /// Codprod and Codprodmp are two of the four value types that cannot be null, alongside
        /// Numpedecf and Numseq. An unset one reads as 0.
        /// </summary>
        public decimal Codprod { get; set; }
        public decimal Codprodmp { get; set; }
        public decimal? Codsittribpiscofins { get; set; }
        public decimal? Codst { get; set; }
        public decimal? Custofinest { get; set; }
        public decimal? Custoultent { get; set; }
        public decimal? Iva { get; set; }
        /// <summary>
        /// Numped may be null, while Numpedecf may not. These share names with the two fields of
        /// PCPEDCECF.
        /// </summary>
        public decimal? Numped { get; set; }
        /// <summary>
        /// Numpedecf and Numseq are both non-nullable, so every row carries a number for each, even
        /// if only the default 0.
        /// </summary>
        public decimal Numpedecf { get; set; }
        public decimal Numseq { get; set; }
        /// <summary>
        /// This is Numserie, not the Numserieequip of the sale header, so the names do not line up
        /// between the two classes.
        /// </summary>
        public string Numserie { get; set; }
        public decimal? Pauta { get; set; }
        public decimal? Pbaserca { get; set; }
        public decimal? Percbasered { get; set; }
        public decimal? Percbaseredst { get; set; }
        public decimal? Percdescpis { get; set; }
        public decimal? Percdifaliquotas { get; set; }
        public decimal? Percicms { get; set; }
        public decimal? Percipi { get; set; }
        public decimal? Perciss { get; set; }
        public decimal? Percofins { get; set; }
        public decimal? Percom { get; set; }
        public decimal? Percprovpart { get; set; }
        public decimal? Perpis { get; set; }
        public decimal? Perdescisentoicms { get; set; }
        public decimal? Perfcpstret { get; set; }
        public decimal? Ptabela { get; set; }
        public decimal? Pvenda { get; set; }
        /// <summary>
        /// Qtmp is nullable, while Codprodmp is not, so a row may name a component without a
        /// quantity.
        /// </summary>
        public decimal? Qtmp { get; set; }
        public string Sittribut { get; set; }
        public decimal? St { get; set; }
        public decimal? Stbcr { get; set; }
        public decimal? Valorultent { get; set; }
        public decimal? Versaoservicopartilha { get; set; }
        public decimal? Vlacrescrodape { get; set; }
        /// <summary>
        /// The lifted + propagates null across any of these decimal? values. Vlpis 1.50 plus a null
        /// Vlcofins gives null, so totals over these fields must handle null before adding.
        /// </summary>
        public decimal? Vlbaseipi { get; set; }
        public decimal? Vlbasepartdest { get; set; }
        public decimal? Vlcofins { get; set; }
        public decimal? Vlcustocont { get; set; }
        public decimal? Vlcustofin { get; set; }
        public decimal? Vlcustoreal { get; set; }
        public decimal? Vlcustorep { get; set; }
        public decimal? Vldescicmisencao { get; set; }
        public decimal? Vldescitem { get; set; }
        public decimal? Vldescreducaocofins { get; set; }
        public decimal? Vldescreducaopis { get; set; }
        public decimal? Vldescrodape { get; set; }
        public decimal? Vldescsuframa { get; set; }
        public decimal? Vldifaliquotas { get; set; }
        public decimal? Vlfcppart { get; set; }
        public decimal? Vlicmsbcr { get; set; }
        public decimal? Vlicmsdesoneracao { get; set; }
        public decimal? Vlicmsdifaliqpart { get; set; }
        public decimal? Vlicmspart { get; set; }
        public decimal? Vlicmspartdest { get; set; }
        public decimal? Vlicmspartrem { get; set; }
        public decimal? Vlipi { get; set; }
        public decimal? Vliss { get; set; }
        public decimal? Vlitemtributos { get; set; }
        public decimal? Vlitemtributosestadual { get; set; }
        public decimal? Vlpis { get; set; }
        public decimal? Vlsubtotitem { get; set; }
    }
}
