using System;

namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// Loads a checkout has received, one row per load.
    /// </summary>
    public class PCQTDECARGA : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal Numcaixa { get; set; }
        public DateTime Data { get; set; }
    }
}
