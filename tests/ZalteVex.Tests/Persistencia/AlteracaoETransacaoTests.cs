/*
 * Exercises updates, row locks and transactions of PersistenciaOracle on a freshly created
 * TESTEPRODUTO table. A second connection acts as another session, showing what it can read or
 * lock. Rows come from CarregarListaTests.InserirProdutos, so every expected value follows from
 * those four products.
 */
using System;
using System.Linq;
using Xunit;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;

namespace ZalteVex.Tests.Persistencia
{
    public class AlteracaoETransacaoTests
    {
        [Fact]
        public void AlteraSoALinhaCarregadaEBloqueiaAsLinhasAteOFimDaTransacao()
        {
            using (var persistencia = BancoDeTeste.NovaConexao(typeof(TESTEPRODUTO)))
            using (var outra = PersistenciaOracle.NovaInstancia(BancoDeTeste.StringDeConexao))
            {
                CarregarListaTests.InserirProdutos(persistencia);
                var arroz = persistencia.CarregarLista<TESTEPRODUTO>(p => p.Codigo == 1).Single();
                arroz.Preco = 11m;

                // Alterar touches only the loaded row. Product 1 goes from 10.5 to 11, while the
                // others keep product 2's null, 20 and 30.
                persistencia.Persistir(TipoPersistencia.Alterar, arroz);

                var precos = persistencia.CarregarLista(new TESTEPRODUTO()).OrderBy(p => p.Codigo).Select(p => p.Preco).ToArray();
                Assert.Equal(new decimal?[] { 11m, null, 20m, 30m }, precos);

                var bloqueadas = persistencia.CarregarLista<TESTEPRODUTO>(p => p.Grupo == "A");
                persistencia.IniciarTransacao();
                // Locks taken inside the first connection's transaction make the other session's
                // attempt on the same group A rows throw.
                persistencia.BloquearRegistros(bloqueadas, true);
                outra.IniciarTransacao();
                Assert.ThrowsAny<Exception>(() => outra.BloquearRegistros(bloqueadas, false));
                // Cancelling ends the transaction and releases the locks, so the same call from
                // the other session now succeeds.
                persistencia.CancelarTransacao();
                outra.BloquearRegistros(bloqueadas, false);
                outra.CancelarTransacao();
            }
        }

        [Fact]
        public void AlteracaoDeLinhaCarregadaComCamposGravaSoEssesCampos()
        {
            using (var persistencia = BancoDeTeste.NovaConexao(typeof(TESTEPRODUTO)))
            {
                CarregarListaTests.InserirProdutos(persistencia);
                // Loads product 1 with only Descricao selected. The update then writes only that
                // column, and Preco 10.5 and Grupo A survive.
                var arroz = persistencia.CarregarLista(new TESTEPRODUTO(), p => p.Descricao, p => p.Codigo == 1).Single();
                arroz.Descricao = "ARROZ BRANCO";

                persistencia.Persistir(TipoPersistencia.Alterar, arroz);

                var gravado = persistencia.CarregarLista<TESTEPRODUTO>(p => p.Codigo == 1).Single();
                Assert.Equal("ARROZ BRANCO", gravado.Descricao);
                Assert.Equal(10.5m, gravado.Preco);
                Assert.Equal("A", gravado.Grupo);
            }
        }

        [Fact]
        public void TransacaoCanceladaNaoDeixaNadaEFinalizadaMantemAsLinhas()
        {
            using (var persistencia = BancoDeTeste.NovaConexao(typeof(TESTEPRODUTO)))
            using (var outra = PersistenciaOracle.NovaInstancia(BancoDeTeste.StringDeConexao))
            {
                // Cancelling with no transaction open must not throw, since the test goes on past
                // it.
                persistencia.CancelarTransacao();
                persistencia.IniciarTransacao();
                Assert.True(persistencia.TransacaoAberta);
                persistencia.Persistir(TipoPersistencia.Inserir, new TESTEPRODUTO { Codigo = 1, Descricao = "CANCELADO" });
                persistencia.CancelarTransacao();

                Assert.False(persistencia.TransacaoAberta);
                // The cancelled insert is invisible to the other session, which counts 0 rows.
                Assert.Equal(0, outra.ContarRegistros<TESTEPRODUTO>(p => p.Codigo > 0));

                persistencia.IniciarTransacao();
                persistencia.Persistir(TipoPersistencia.Inserir, new TESTEPRODUTO { Codigo = 2, Descricao = "FINALIZADO" });
                persistencia.FinalizarTransacao();

                // Only the committed row 2 is seen by the other session.
                Assert.Equal("FINALIZADO", outra.CarregarLista<TESTEPRODUTO>(p => p.Codigo > 0).Single().Descricao);
            }
        }
    }
}
