/*
 * Holds one order item row. Qt is the only non-nullable column, so a fresh item has quantity 0,
 * and all other numbers, including Numped, Numseq and Codprod, start as null.
 */
namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Order items.
    /// </summary>
    public class PCPEDI : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Codauxiliar { get; set; }
        public decimal? Codcontrolevasilhame { get; set; }
        public decimal? Codprod { get; set; }
        public decimal? Numlista { get; set; }
        public decimal? Numped { get; set; }
        public decimal? Numseq { get; set; }
        public decimal? Numverbarebcmv { get; set; }
        /// <summary>
        /// A plain decimal, so an unset quantity reads 0 and cannot be told apart from an explicit
        /// zero.
        /// </summary>
        public decimal Qt { get; set; }
        public decimal? Vlcustofin { get; set; }
        public decimal? Vlcustoreal { get; set; }
        public decimal? Vlsubtotitem { get; set; }
        public decimal? Vlverbacmv { get; set; }
        public decimal? Vlcustocont { get; set; }
        public decimal? Vlcustorep { get; set; }
        public string Posicao { get; set; }
        public decimal? Pvenda { get; set; }
        public decimal? Ptabela { get; set; }
        public decimal? Vlipiecf { get; set; }
        public decimal? Pbonific { get; set; }
    }
}
