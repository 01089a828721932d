using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Checkout terminals registered in the ERP.
    /// </summary>
    public class PCCAIXA : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal Numcaixa { get; set; }
        public string Codfilial { get; set; }
        public decimal? Numregiao { get; set; }
        public DateTime? Dtfim { get; set; }
    }
}
