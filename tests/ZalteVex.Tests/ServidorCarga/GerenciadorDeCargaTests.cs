/*
 * Exercises GerenciadorDeCarga and ManipuladorDeCarga in the same call order the load window uses.
 * The manager is opened on a Registro, loads the schema, fetches the checkouts, and then writes
 * load requests into each checkout database. Texts raised through StatusModificado are gathered in
 * _mensagens for asserts. Further tests cover a wrong password, creating missing tables and
 * columns in a checkout, and a store server rebuilding its local tables from their _TEMP copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZalteVex.Definicoes.Servidor;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.ServidorCarga.Definicoes;
using ZalteVex.Tests.Persistencia;

namespace ZalteVex.Tests.ServidorCarga
{
    /// <summary>
    /// The load server's window works through GerenciadorDeCarga: it lists the checkouts of the
    /// central database and writes the load requests into each checkout's database.
    /// </summary>
    public class GerenciadorDeCargaTests
    {
        /// <summary>
        /// Filled by the StatusModificado handlers. xUnit builds a new instance for each test, so
        /// each test starts with an empty list.
        /// </summary>
        private readonly List<string> _mensagens = new List<string>();

        /// <summary>
        /// The handler is attached before loading so that no message is lost, and it keeps only the
        /// text, dropping the percentage. Tabelas is filled by the schema load and the checkouts by
        /// the following call.
        /// </summary>
        private GerenciadorDeCarga AbrirComoAJanela(Registro registro, string filial, int regiao)
        {
            var gerenciador = new GerenciadorDeCarga(registro, filial, regiao);
            gerenciador.StatusModificado += (texto, percentual) => _mensagens.Add(texto);
            gerenciador.CarregarEsquemaDeCargaListadeTabelas();
            gerenciador.BuscarInformacoesDosCaixas();
            return gerenciador;
        }

        [Fact]
        public void EnviarCargaTotalGravaUmPedidoPorTabelaEmCadaCaixaMarcado()
        {
            LojaDeTeste.PrepararCentral();
            using (var caixaUm = LojaDeTeste.PrepararCaixa(LojaDeTeste.CaixaUm))
            using (var caixaDois = LojaDeTeste.PrepararCaixa(LojaDeTeste.CaixaDois))
            {
                var ontem = DateTime.Today.AddDays(-1);
                // Checkout 1 already holds two requests from yesterday: PCPRODUT with only
                // Datacargatemporaria set, and PCCLIENT with Datacargadefinitiva set.
                caixaUm.Persistir(TipoPersistencia.Inserir, new PCCARGA { Tabelaorigem = "PCPRODUT", Tabeladestino = "PCPRODUT", Datacargatemporaria = ontem });
                caixaUm.Persistir(TipoPersistencia.Inserir, new PCCARGA { Tabelaorigem = "PCCLIENT", Tabeladestino = "PCCLIENT", Datacargadefinitiva = ontem });
                var gerenciador = AbrirComoAJanela(LojaDeTeste.Registro(TipoDeServidor.ServidorUnico, "ZALTEVEX", "zaltevex"), string.Empty, 0);

                // Each call writes a request for every schema table into the checkout with that
                // number.
                gerenciador.AtualizarCaixa(1);
                gerenciador.AtualizarCaixa(2);

                // Sorted by name, because the lists from TabelasDaCarga are always compared with
                // name-sorted lists.
                var tabelas = gerenciador.Tabelas.Select(t => t.Nome).OrderBy(t => t).ToArray();
                // The pending PCPRODUT request is replaced; the finished PCCLIENT one stays.
                Assert.Equal(tabelas.Concat(new[] { "PCCLIENT" }).OrderBy(t => t), LojaDeTeste.TabelasDaCarga(caixaUm));
                // Checkout 2 had no earlier requests, so it holds exactly the schema tables.
                Assert.Equal(tabelas, LojaDeTeste.TabelasDaCarga(caixaDois));
                Assert.Contains(_mensagens, m => m != null && m.StartsWith("Buscando dados da tabela PCVERSAOBD"));
                // One "Processo finalizado!" per AtualizarCaixa call, two in all; the null test
                // keeps StartsWith from throwing on a null text.
                Assert.Equal(2, _mensagens.Count(m => m != null && m.StartsWith("Processo finalizado!")));
            }
        }

        [Fact]
        public void EnviarGrupoDeCargaGravaSoAsTabelasDoGrupo()
        {
            LojaDeTeste.PrepararCentral();
            using (var caixa = LojaDeTeste.PrepararCaixa(LojaDeTeste.CaixaDois))
            {
                var gerenciador = AbrirComoAJanela(LojaDeTeste.Registro(TipoDeServidor.ServidorUnico, "ZALTEVEX", "zaltevex"), string.Empty, 0);
                var grupo = new GruposDeCarga("Precos", new[] { "PCTABPR", "PCPRECOPROM" });

                // Passing a table list limits the requests to the schema tables whose names belong
                // to the group.
                gerenciador.AtualizarCaixa(2, gerenciador.Tabelas.Where(t => grupo.Tabelas.Contains(t.Nome)).ToList());

                // Only the group's two tables are requested, in name order.
                Assert.Equal(new[] { "PCPRECOPROM", "PCTABPR" }, LojaDeTeste.TabelasDaCarga(caixa));
            }
        }

        [Fact]
        public void BuscarInformacoesDosCaixasComSenhaErradaAvisaOErro()
        {
            var gerenciador = new GerenciadorDeCarga(LojaDeTeste.Registro(TipoDeServidor.ServidorUnico, "ZALTEVEX", "errada"), string.Empty, 0);

            // With the wrong password, both the lookup of all checkouts and the lookup of checkout
            // 1 throw; any exception type passes.
            Assert.ThrowsAny<Exception>(() => gerenciador.BuscarInformacoesDosCaixas());
            Assert.ThrowsAny<Exception>(() => gerenciador.BuscarInformacoesDoCaixa(1));
        }

        [Fact]
        public void AtualizarEstruturasDoCaixaCriaTabelasEColunasQueFaltam()
        {
            using (var caixa = PersistenciaOracle.NovaInstancia(LojaDeTeste.Caixa(LojaDeTeste.CaixaDois)))
            {
                // PCQTDECARGA is dropped and PCCARGA is rebuilt with a single column. The update
                // therefore has to create one table and add columns to the other.
                caixa.ExecutarScript("DROP TABLE IF EXISTS PCQTDECARGA");
                caixa.ExecutarScript("DROP TABLE IF EXISTS PCCARGA");
                caixa.ExecutarScript("CREATE TABLE PCCARGA (TABELAORIGEM VARCHAR2(255))");
                var manipulador = new ManipuladorDeCarga(false, LojaDeTeste.Caixa(LojaDeTeste.CaixaDois));
                manipulador.StatusModificado += (texto, percentual) => _mensagens.Add(texto);

                // Every entity type from the checkout entities is validated against the checkout
                // database.
                manipulador.AtualizarTabelas(ZalteVex.Entidades.Caixa.PropagadorDeEntidade.ObterEntidades());

                caixa.Persistir(TipoPersistencia.Inserir, new PCQTDECARGA { Numcaixa = 2, Data = DateTime.Today });
                // This insert and the query below only work if the update added Tabeladestino and
                // Datacargadefinitiva to the one-column PCCARGA.
                caixa.Persistir(TipoPersistencia.Inserir, new PCCARGA { Tabelaorigem = "PCCOB", Tabeladestino = "PCCOB", Datacargadefinitiva = DateTime.Today });
                Assert.Single(caixa.CarregarLista<PCCARGA>(c => c.Tabeladestino == "PCCOB" && c.Datacargadefinitiva != null));
                // ManipuladorDeCarga's texts end in Environment.NewLine, so the expected message
                // includes it.
                Assert.Contains("Tabela PCQTDECARGA criada." + Environment.NewLine, _mensagens);
            }
        }

        [Fact]
        public void ServidorDeLojaRecriaCadaTabelaDaSuaCopiaTemporaria()
        {
            var registro = LojaDeTeste.Registro(TipoDeServidor.ServidorDeLoja, "LOJA", "LOJA");
            // Connects to the store server's own database, using the connection string built from
            // the Registro.
            using (var loja = PersistenciaOracle.NovaInstancia(registro.BancoDeDados.ObterStringDeConexao()))
            {
                // PCCARGA and PCCAIXA are created if missing and then emptied, so only rows from
                // this test remain.
                loja.ValidarObjetoNoBanco(new[] { typeof(PCCARGA), typeof(PCCAIXA) }, new ObservadorDeTeste());
                loja.ExecutarScript("DELETE FROM PCCARGA");
                loja.ExecutarScript("DELETE FROM PCCAIXA");
                var gerenciador = new GerenciadorDeCarga(registro, "1", 1);
                gerenciador.CarregarEsquemaDeCargaListadeTabelas();
                // The helper makes a temporary copy of every schema table except PCCAIXA; the copy
                // for PCCAIXA is built by hand below, holding one row.
                LojaDeTeste.CriarCopiasTemporarias(loja, gerenciador.Tabelas.Where(t => t.Nome != "PCCAIXA"));
                loja.Persistir(TipoPersistencia.Inserir, new PCCAIXA { Numcaixa = 7, Codfilial = "1" });
                // PCCAIXA_TEMP is copied from PCCAIXA while it holds checkout 7, and then PCCAIXA
                // is emptied. Checkout 7 can therefore only come back from the copy.
                loja.ExecutarScript("DROP TABLE IF EXISTS PCCAIXA_TEMP");
                loja.ExecutarScript("CREATE TABLE PCCAIXA_TEMP AS SELECT * FROM PCCAIXA");
                loja.ExecutarScript("DELETE FROM PCCAIXA");

                gerenciador.AtualizarBancoLocal();

                // After the rebuild, PCCAIXA holds checkout 7 again.
                Assert.Equal(7, loja.CarregarLista(new PCCAIXA()).Single().Numcaixa);
                // The store database also ends up with a request for every schema table.
                Assert.Equal(gerenciador.Tabelas.Select(t => t.Nome).OrderBy(t => t), LojaDeTeste.TabelasDaCarga(loja));
            }
        }
    }
}
