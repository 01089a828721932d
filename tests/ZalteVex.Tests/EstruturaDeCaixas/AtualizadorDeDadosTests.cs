/*
 * Compares one checkout's sales for the day with the central database using AtualizadorDeDados,
 * then checks that the sync marks for re-sending only the sale the central lacks. Two test Oracle
 * databases from LojaDeTeste stand in for the central and checkout one. The shared Registro
 * instance's database settings are swapped for the test's single-server credentials during the run
 * and restored in finally.
 */
using System;
using System.Linq;
using Xunit;
using ZalteVex.Definicoes.Servidor;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.EstruturaDeCaixas;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Tests.Persistencia;
using ZalteVex.Tests.ServidorCarga;

namespace ZalteVex.Tests.EstruturaDeCaixas
{
    /// <summary>
    /// The comparison ZalteVex.CentralGerenciamento shows per checkout: the day's rows on the checkout (remote) against the
    /// central database (local), and the re-send of what the central lacks.
    /// </summary>
    public class AtualizadorDeDadosTests
    {
        /// <summary>
        /// Creates the checkout tables if needed, then empties PCPEDCECF so both databases start
        /// without sales.
        /// </summary>
        private static IPersistencia PrepararBanco(string stringDeConexao)
        {
            var persistencia = PersistenciaOracle.NovaInstancia(stringDeConexao);
            persistencia.ValidarObjetoNoBanco(LojaDeTeste.TabelasDoCaixa(), new ObservadorDeTeste());
            persistencia.ExecutarScript("DELETE FROM PCPEDCECF");
            return persistencia;
        }

        /// <summary>
        /// Every sale is for today, on checkout 1 of branch 1, in position "F". Only the number and
        /// the exported flag vary.
        /// </summary>
        private static PCPEDCECF Venda(decimal numero, string exportado)
        {
            return new PCPEDCECF { Numpedecf = numero, Codfunccx = 5, Numcaixa = 1, Numserieequip = "ECF1", Codfilial = "1", Data = DateTime.Today, Posicao = "F", Exportado = exportado, Dtexportacao = DateTime.Today };
        }

        [Fact]
        public void ContaAsVendasDoDiaEReenviaAsQueACentralNaoTem()
        {
            var registro = Registro.GetInstance();
            var bancoDeDados = registro.BancoDeDados;
            registro.BancoDeDados = LojaDeTeste.Registro(TipoDeServidor.ServidorUnico, "ZALTEVEX", "zaltevex").BancoDeDados;
            try
            {
                using (var central = PrepararBanco(LojaDeTeste.Central))
                using (var caixa = PrepararBanco(LojaDeTeste.Caixa(LojaDeTeste.CaixaUm)))
                {
                    // The central has sale 10. The checkout has 10, 11 and the open sale 12, so
                    // only 11 is missing from the central.
                    central.Persistir(TipoPersistencia.Inserir, Venda(10, "S"));
                    caixa.Persistir(TipoPersistencia.Inserir, Venda(10, "S"));
                    caixa.Persistir(TipoPersistencia.Inserir, Venda(11, "S"));
                    var emAberto = Venda(12, "N");
                    emAberto.Posicao = "P";
                    caixa.Persistir(TipoPersistencia.Inserir, emAberto);
                    // The definition points at checkout one's address, the same database the caixa
                    // persistence uses.
                    var definicao = new DefinicaoCaixa(new DefinicaoFilial(new PCSERVIDORDELOJA { Codfilial = "1", Tipodeservidor = "N" }),
                        new PCCAIXASFATURAMENTOAUTOSERV { Numcaixa = 1, Ativo = "S", Endereco = LojaDeTeste.CaixaUm });
                    var atualizador = new AtualizadorDeDados(definicao);

                    atualizador.AtualizarTabelas(DateTime.Today);
                    var vendas = atualizador.ObterInformacoesDeTabela<PCPEDCECF>();
                    atualizador.SincronizarTabela(vendas, DateTime.Today);

                    // The open sale (Posicao "P") is not counted.
                    Assert.Equal("1/2 = 50%", vendas.QuantidadeLocal + "/" + vendas.QuantidadeRemota + " = " + vendas.PercentualRecebido + "%");
                    // The expected counts are local 1 (sale 10) against remote 2 (sales 10 and
                    // 11), which gives 50%. After the sync, only sale 11 has Exportado "N" and no
                    // export date. Sale 10 is unchanged, and sale 12 keeps its date.
                    Assert.Equal(new[] { "10:S:True", "11:N:False", "12:N:True" },
                        caixa.CarregarLista(new PCPEDCECF()).OrderBy(v => v.Numpedecf).Select(v => v.Numpedecf + ":" + v.Exportado + ":" + v.Dtexportacao.HasValue));
                }
            }
            finally
            {
                registro.BancoDeDados = bancoDeDados;
            }
        }
    }
}
