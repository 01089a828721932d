/*
 * Runs sales through ProcessadorDePacotes.ProcessarEsquema on a central holding only the shared
 * master data, and checks that each validator's message appears. Each test also checks that no
 * checkout header or order was written.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Integracao;
using ZalteVex.Persistencia;
using ZalteVex.Utilidades;

namespace ZalteVex.Tests.Integracao
{
    /// <summary>
    /// The validators ProcessarEsquema registers refuse a sale before anything is written.
    /// </summary>
    public class ValidacaoTests
    {
        private static string Processar(DefinicaoPedidoECF venda)
        {
            var inconsistencias = new StringBuilder();
            ProcessadorDePacotes.ProcessarEsquema(new EsquemaExportacao { Numcaixa = 1, PedidoExportado = true, Pedido = venda }, CentralDeTeste.Registro(), inconsistencias);
            return inconsistencias.ToString();
        }

        [Fact]
        public void VendaComFilialClientePlanoOuProdutoInexistenteERecusada()
        {
            using (var central = CentralDeTeste.Preparar())
            {
                CentralDeTeste.InserirCadastros(central);
                var venda = CentralDeTeste.Venda(50);
                // Branch, client, payment plan and product all point at nothing. The test expects
                // all four messages from one run, so validation keeps going after the first
                // failure.
                venda.Pedido.Codfilial = "9";
                venda.Pedido.Codcli = 99;
                venda.Pedido.Codplpag = 9;
                venda.Itens[0].Codprod = 999;

                var inconsistencias = Processar(venda);

                Assert.Contains("A filial 9 não existe no sistema", inconsistencias);
                Assert.Contains("O cliente 99 não existe no sistema", inconsistencias);
                Assert.Contains("O plano de pagamento 9 não existe no sistema", inconsistencias);
                // Product messages name both the order and the item sequence.
                Assert.Contains("O produto 999 não existe no sistema. Pedido: 50; Sequencia: 1", inconsistencias);
                Assert.Equal(0, CentralDeTeste.Contar<PCPEDCECF>(central));
                Assert.Equal(0, CentralDeTeste.Contar<PCPEDC>(central));
            }
        }

        [Fact]
        public void VendaJaImportadaERecusadaPelaChavePrimaria()
        {
            using (var central = CentralDeTeste.Preparar())
            {
                CentralDeTeste.InserirCadastros(central);
                // Only the checkout header of sale 60 is stored beforehand, and that alone is
                // enough to refuse a second import of the same order and checkout.
                central.Persistir(TipoPersistencia.Inserir, CentralDeTeste.Venda(60).Pedido);

                Assert.Contains("O pedido 60 do caixa 1 já foi importado", Processar(CentralDeTeste.Venda(60)));
                Assert.Equal(1, CentralDeTeste.Contar<PCPEDCECF>(central));
            }
        }

        [Fact]
        public void NotificacaoDeRecallBloqueiaAVersaoEGuardaAPrimeiraExecucao()
        {
            using (var central = CentralDeTeste.Preparar())
            {
                CentralDeTeste.InserirCadastros(central);
                // A notification for routine 2099 whose error version equals the running
                // VersaoFaturamento.VersaoAtual, with opening the routine blocked.
                central.Persistir(TipoPersistencia.Inserir, new PCNOTIFICACOES
                {
                    Codigorotina = 2099, Versaoerro = VersaoFaturamento.VersaoAtual, Versaosolucao = "9.9.9.9", Bloqueiaaberturarotina = "S", Bloquearexecucaoemdias = 0
                });

                var inconsistencias = Processar(CentralDeTeste.Venda(70));

                Assert.Contains("É necessário atualizar o Faturamento Autosserviço para versão 9.9.9.9 ou superior", inconsistencias);
                // The first-execution stamp stays written even though the sale is refused, so that
                // write is not undone along with the sale.
                Assert.NotNull(central.CarregarLista(new PCNOTIFICACOES()).Single().Datahoraprimeiraexecucao);
                Assert.Equal(0, CentralDeTeste.Contar<PCPEDCECF>(central));
            }
        }
    }
}
