using System;

namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// Load requests of a checkout database: one row per table to load.
    /// </summary>
    public class PCCARGA : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public string Tabelaorigem { get; set; }
        public string Tabeladestino { get; set; }
        public DateTime? Datacargatemporaria { get; set; }
        public DateTime? Datacargadefinitiva { get; set; }
    }
}
