/*
 * Tests the two numbering calls. ObterNumeroSequencial reads the next value of a database
 * sequence. ObterNumeroSequencialDeTabela hands out the counter held in an entity property and
 * advances it in the table. The table test loads a product inserted by
 * CarregarListaTests.InserirProdutos. It rereads the row after each advance to see what was
 * stored, including after a cancelled transaction.
 */
using System.Linq;
using Xunit;

namespace ZalteVex.Tests.Persistencia
{
    public class NumeradoresTests
    {
        [Fact]
        public void ObterNumeroSequencialDaOProximoValorDaSequence()
        {
            using (var persistencia = BancoDeTeste.NovaConexao())
            {
                // Recreating the sequence to start at 100 fixes the first two values at 100 and
                // 101, whatever earlier runs consumed.
                persistencia.ExecutarScript("DROP SEQUENCE IF EXISTS DFSEQ_TESTEPRODUTO");
                persistencia.ExecutarScript("CREATE SEQUENCE DFSEQ_TESTEPRODUTO START WITH 100");

                Assert.Equal(100m, persistencia.ObterNumeroSequencial("DFSEQ_TESTEPRODUTO"));
                Assert.Equal(101m, persistencia.ObterNumeroSequencial("DFSEQ_TESTEPRODUTO"));
            }
        }

        [Fact]
        public void ObterNumeroSequencialDeTabelaEntregaOContadorDaLinhaEAvancaPelaQuantidade()
        {
            using (var persistencia = BancoDeTeste.NovaConexao(typeof(TESTEPRODUTO)))
            {
                CarregarListaTests.InserirProdutos(persistencia);
                var produto = persistencia.CarregarLista<TESTEPRODUTO>(p => p.Codigo == 1).Single();

                // The stored counter is 50: the call without a quantity returns it and advances by
                // one, and the loaded object's Proxnum follows.
                Assert.Equal(50m, persistencia.ObterNumeroSequencialDeTabela(produto, p => p.Proxnum));
                Assert.Equal(51m, produto.Proxnum);
                // With quantity 10 the call returns the current 51 and stores 51 + 10 = 61, as the
                // reread row confirms.
                Assert.Equal(51m, persistencia.ObterNumeroSequencialDeTabela(produto, 10, p => p.Proxnum));
                Assert.Equal(61m, persistencia.CarregarLista<TESTEPRODUTO>(p => p.Codigo == 1).Single().Proxnum);

                // Inside a transaction the advance goes with it.
                persistencia.IniciarTransacao();
                Assert.Equal(61m, persistencia.ObterNumeroSequencialDeTabela(produto, 5, p => p.Proxnum));
                // Cancelling undoes the advance from 61 to 61 + 5 = 66, so the stored counter is
                // 61 again.
                persistencia.CancelarTransacao();
                Assert.Equal(61m, persistencia.CarregarLista<TESTEPRODUTO>(p => p.Codigo == 1).Single().Proxnum);
            }
        }
    }
}
