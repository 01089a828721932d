using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Client credits: each one is used once, by the sale that takes it.
    /// </summary>
    public class PCCRECLI : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Codcli { get; set; }
        public string Codfilial { get; set; }
        public DateTime? Dtlanc { get; set; }
        public decimal? Valor { get; set; }
        public string Historico { get; set; }
        public decimal? Numtransvenda { get; set; }
        public DateTime? Dtdesconto { get; set; }
        public decimal? Numtransvendadesc { get; set; }
    }
}
