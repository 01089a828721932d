using System;

namespace ZalteVex.Entidades.Caixa
{
    /// <summary>
    /// Log of personal data captured at a checkout sale.
    /// </summary>
    public class PCLOGDADOSPESSOAS : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public DateTime? Data_registro { get; set; }
    }
}
