/*
 * Holds one product row. Every numeric column, including Codprod, is nullable, and the three flag
 * or type columns are strings.
 */
namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Products.
    /// </summary>
    public class PCPRODUT : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Codepto { get; set; }
        public decimal? Codfornec { get; set; }
        public decimal? Codprod { get; set; }
        public decimal? Codprodprinc { get; set; }
        public decimal? Codsec { get; set; }
        public string Estoqueporlote { get; set; }
        public string Extipi { get; set; }
        public string Tipomerc { get; set; }
    }
}
