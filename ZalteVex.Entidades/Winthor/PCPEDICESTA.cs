/*
 * Holds one basket item row of an order. Codprod, Codprodmp and Numseq are plain decimals that
 * start at 0, while Numped, Qtmp and the prices may be null.
 */
namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Basket/kit items of orders.
    /// </summary>
    public class PCPEDICESTA : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Numped { get; set; }
        public decimal Codprod { get; set; }
        public decimal Codprodmp { get; set; }
        public decimal Numseq { get; set; }
        public decimal? Qtmp { get; set; }
        public decimal? Pvenda { get; set; }
        public decimal? Ptabela { get; set; }
    }
}
