/*
 * Validating this type against a table built from Versao1 adds the CADASTRO column, and existing
 * rows read it back as null.
 */
using System;
using ZalteVex.Entidades;

namespace ZalteVex.Tests.Persistencia.Versao2
{
    /// <summary>TESTEESTRUTURA after a property was added.</summary>
    public class TESTEESTRUTURA : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }
        public decimal Codigo { get; set; }
        public string Nome { get; set; }
        public DateTime? Cadastro { get; set; }
    }
}
