/*
 * First shape of TESTEESTRUTURA, without Cadastro, used to create the table before a column is
 * added.
 */
using ZalteVex.Entidades;

namespace ZalteVex.Tests.Persistencia.Versao1
{
    public class TESTEESTRUTURA : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }
        public decimal Codigo { get; set; }
        public string Nome { get; set; }
    }
}
