/*
 * Checks GerenciadorDeNumeradores.Instancia against the emptied test database in two ways. First,
 * a database sequence is created from a branch's counter, and the table counter is moved past the
 * range the sequence covers. Second, a block of numbers is reserved per active checkout and
 * tracked in a registry numbering group. Each test starts from Preparar, so the branch row is the
 * only one and its counters are known.
 */
using System.Linq;
using Microsoft.Win32;
using Xunit;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Integracao.Importadores;
using ZalteVex.Persistencia;

namespace ZalteVex.Tests.Integracao
{
    public class GerenciadorDeNumeradoresTests
    {
        [Fact]
        public void SequenceInexistenteECriadaAPartirDoContadorDaTabela()
        {
            using (var central = CentralDeTeste.Preparar())
            {
                // Dropping the sequence forces the first call below to create it from the table
                // counter.
                central.ExecutarScript("DROP SEQUENCE IF EXISTS DFSEQ_FILIAL_NUMNOTA");
                central.Persistir(TipoPersistencia.Inserir, new PCFILIAL { Codigo = "1", Proxnumnota = 700 });
                var filial = central.CarregarLista(new PCFILIAL()).Single();

                // The sequence starts at the counter, whose first value the creation consumes;
                // the table's counter moves past the 500000 numbers the sequence holds.
                Assert.Equal(701m, GerenciadorDeNumeradores.Instancia.ObterProximoNumeroSequencial(filial, f => f.Proxnumnota));
                // 702 comes from the sequence itself and not from the table, whose counter has
                // already moved far ahead.
                Assert.Equal(702m, GerenciadorDeNumeradores.Instancia.ObterProximoNumeroSequencial(filial, f => f.Proxnumnota));
                // Worked numbers: counter 700, plus the 500000 numbers the sequence holds, plus 1,
                // gives 500701.
                Assert.Equal(500701m, central.CarregarLista(new PCFILIAL()).Single().Proxnumnota);
            }
        }

        [Fact]
        public void BlocoDeNumerosPorCaixaAtivoFicaReservadoNoRegistro()
        {
            // Blocks reserved earlier are kept under this current-user key. Deleting it here and
            // in finally stops a previous run from shifting the numbers.
            var chave = @"Software\VALRELIN\WinThor\MOD-020\FATURAMENTO\Numeradores\PCFILIAL";
            // Passing false means no exception is thrown when the key does not exist.
            Registry.CurrentUser.DeleteSubKeyTree(chave, false);
            try
            {
                using (var central = CentralDeTeste.Preparar())
                {
                    // Only rows with Ativo "S" count, so checkouts 1 and 2 give a block of 2 x 12
                    // and checkout 3 is ignored.
                    central.Persistir(TipoPersistencia.Inserir, new PCCAIXASFATURAMENTOAUTOSERV { Numcaixa = 1, Ativo = "S" });
                    central.Persistir(TipoPersistencia.Inserir, new PCCAIXASFATURAMENTOAUTOSERV { Numcaixa = 2, Ativo = "S" });
                    central.Persistir(TipoPersistencia.Inserir, new PCCAIXASFATURAMENTOAUTOSERV { Numcaixa = 3, Ativo = "N" });
                    central.Persistir(TipoPersistencia.Inserir, new PCFILIAL { Codigo = "1", Proxnsu = 50 });
                    var filial = central.CarregarLista(new PCFILIAL()).Single();

                    // Two active checkouts reserve 2 x 12 numbers: 50 to 73, kept in the registry.
                    Assert.Equal(50m, GerenciadorDeNumeradores.Instancia.ObterProximoNumero(filial, f => f.Proxnsu));
                    Assert.Equal(51m, GerenciadorDeNumeradores.Instancia.ObterProximoNumero(filial, f => f.Proxnsu));
                    // 50 + 24 = 74.
                    Assert.Equal(74m, central.CarregarLista(new PCFILIAL()).Single().Proxnsu);
                    var numerador = CentralDeTeste.Registro().ObterGrupoDeNumeracao("PCFILIAL");
                    // The group records the block's first number, the last number handed out and
                    // the block's last number.
                    Assert.Equal(new decimal[] { 50, 51, 73 }, new[] { numerador.ValorInicial, numerador.ValorAtual, numerador.ValorFinal });

                    // The next block starts at 74: no number is handed out twice.
                    for (var numero = 52m; numero <= 75; numero++)
                        Assert.Equal(numero, GerenciadorDeNumeradores.Instancia.ObterProximoNumero(filial, f => f.Proxnsu));
                    // 52 to 73 finish the first block. 74 and 75 open the next block (74 to 97),
                    // which moves the table counter to 74 + 24 = 98.
                    Assert.Equal(98m, central.CarregarLista(new PCFILIAL()).Single().Proxnsu);

                    // With no active checkout a block of 12 is still reserved: 98 to 109.
                    central.ExecutarScript("UPDATE PCCAIXASFATURAMENTOAUTOSERV SET ATIVO = 'N'");
                    // 76 to 97 finish the second block. 98 and 99 come from the 12-number block 98
                    // to 109, so the counter becomes 110.
                    for (var numero = 76m; numero <= 99; numero++)
                        Assert.Equal(numero, GerenciadorDeNumeradores.Instancia.ObterProximoNumero(filial, f => f.Proxnsu));
                    Assert.Equal(110m, central.CarregarLista(new PCFILIAL()).Single().Proxnsu);
                }
            }
            finally
            {
                // Runs even when an assertion fails, so later runs start with no registry group.
                Registry.CurrentUser.DeleteSubKeyTree(chave, false);
            }
        }
    }
}
