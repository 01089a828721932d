using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Rows moved between databases, by table and ROWID.
    /// </summary>
    public class PCTRAFEGOREGISTROS : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public DateTime? Data { get; set; }
        public string Tabela { get; set; }
        public string Tag { get; set; }
        public string Valorrowid { get; set; }
    }
}
