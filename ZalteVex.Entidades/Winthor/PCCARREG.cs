using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Loads (shipments) of orders.
    /// </summary>
    public class PCCARREG : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Numcar { get; set; }
        public DateTime? Dtfat { get; set; }
    }
}
