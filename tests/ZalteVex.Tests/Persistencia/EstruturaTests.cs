/*
 * Checks that ValidarObjetoNoBanco creates the tables for entity types that have none, and later
 * adds a new property's column to an existing table without losing its rows. Versao1 and Versao2
 * of TESTEESTRUTURA share one table name, so the second validation compares the Versao2 type
 * against the table built from Versao1. A separate ObservadorDeTeste for each call records the
 * messages and progress values that call reports.
 */
using System.Linq;
using Xunit;
using ZalteVex.Persistencia.Oracle;

namespace ZalteVex.Tests.Persistencia
{
    public class EstruturaTests
    {
        [Fact]
        public void CriaAsTabelasDasEntidadesEDepoisAcrescentaAColunaNovaMantendoAsLinhas()
        {
            using (var persistencia = PersistenciaOracle.NovaInstancia(BancoDeTeste.StringDeConexao))
            {
                // Dropping both tables first makes the first validation report creations rather
                // than updates, whatever earlier runs left behind.
                persistencia.ExecutarScript("DROP TABLE IF EXISTS TESTEESTRUTURA");
                persistencia.ExecutarScript("DROP TABLE IF EXISTS TESTEPRODUTO");
                var criacao = new ObservadorDeTeste();

                persistencia.ValidarObjetoNoBanco(new[] { typeof(Versao1.TESTEESTRUTURA), typeof(TESTEPRODUTO) }, criacao);

                Assert.Equal(new[] { "Tabela TESTEESTRUTURA criada.", "Tabela TESTEPRODUTO criada." }, criacao.Textos);
                // The observer stores parcial * 100 / total, so with two types validated the
                // values are 50 and 100.
                Assert.Equal(new[] { 50, 100 }, criacao.Percentuais);
                // This row is written without a CADASTRO column, so after the Versao2 validation
                // it must read back with Cadastro null.
                persistencia.Persistir(ZalteVex.Persistencia.TipoPersistencia.Inserir, new Versao1.TESTEESTRUTURA { Codigo = 1, Nome = "PRIMEIRA" });

                var atualizacao = new ObservadorDeTeste();
                persistencia.ValidarObjetoNoBanco(new[] { typeof(Versao2.TESTEESTRUTURA) }, atualizacao);

                Assert.Equal(new[] { "Tabela TESTEESTRUTURA: colunas CADASTRO adicionadas." }, atualizacao.Textos);
                var linha = persistencia.CarregarLista(new Versao2.TESTEESTRUTURA()).Single();
                Assert.Equal("PRIMEIRA", linha.Nome);
                Assert.Null(linha.Cadastro);

                var semMudanca = new ObservadorDeTeste();
                // With no column left to add, a third validation only reports the table as
                // updated.
                persistencia.ValidarObjetoNoBanco(new[] { typeof(Versao2.TESTEESTRUTURA) }, semMudanca);
                Assert.Equal(new[] { "Tabela TESTEESTRUTURA atualizada." }, semMudanca.Textos);
            }
        }
    }
}
