using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Application of a rebate fund to a product of a branch, with its validity.
    /// </summary>
    public class PCAPLICVERBAI : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public string Codfilial { get; set; }
        public decimal? Codprod { get; set; }
        public decimal? Condvenda { get; set; }
        public DateTime? Dtfimvigencia { get; set; }
        public DateTime? Dtiniciovigencia { get; set; }
        public decimal? Numverba { get; set; }
        public decimal? Vlaplicunitario { get; set; }
    }
}
