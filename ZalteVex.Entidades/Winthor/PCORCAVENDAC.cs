using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Quotes (headers) made at the checkouts.
    /// </summary>
    public class PCORCAVENDAC : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal Numorca { get; set; }
        public DateTime Data { get; set; }
        public DateTime? Dtexportacao { get; set; }
        public string Exportado { get; set; }
    }
}
