/*
 * Drives AtualizadorDeCaixa against a central database and checkout databases prepared by
 * LojaDeTeste. Each test builds a Registro and gets the updater from NovoAtualizador. It then
 * checks the effect inside one checkout: which tables are requested for loading, which tables are
 * recreated, how many of today's loads are counted, and which tables a structure update creates.
 * The checkout connections are opened in using blocks, so each test disposes its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZalteVex.Definicoes.BancoDeDados;
using ZalteVex.Definicoes.Servidor;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Persistencia;
using ZalteVex.ServidorCarga.Definicoes;
using ZalteVex.Utilidades;

namespace ZalteVex.Tests.ServidorCarga
{
    /// <summary>
    /// ZalteVex.ServidorCarga.Definicoes's public calls, as a host of AtualizadorDeCaixa would make them.
    /// </summary>
    public class AtualizadorDeCaixaTests
    {
        /// <summary>
        /// A host installed beside the build's output, with the load schema (carga_total.xml)
        /// that ZalteVex.ServidorCarga.Definicoes ships.
        /// </summary>
        private static AtualizadorDeCaixa NovoAtualizador(Registro registro)
        {
            // Resetting the central database before building the updater gives every test the same
            // two checkouts in Caixas.
            LojaDeTeste.PrepararCentral();
            registro.DiretorioDeInstalacao = AppDomain.CurrentDomain.BaseDirectory;
            return new AtualizadorDeCaixa(registro);
        }

        [Fact]
        public void CaixasListaOsCaixasDaCentralEEnviarCargaParcialSoODoGrupo()
        {
            var registro = LojaDeTeste.Registro(TipoDeServidor.ServidorUnico, "ZALTEVEX", "zaltevex");
            // The only group defined is "Clientes" with the single table PCCLIENT, so a partial
            // load by that name should request just PCCLIENT.
            registro.ServidorDeCarga.DefinirGruposDeCarga(new[] { new GruposDeCarga("Clientes", new[] { "PCCLIENT" }) });
            using (var caixa = LojaDeTeste.PrepararCaixa(LojaDeTeste.CaixaUm))
            {
                var atualizador = NovoAtualizador(registro);

                // Each entry is NumeroDoCaixa:Filial, so the central database lists checkout 1 in
                // branch 1 and checkout 2 in branch 2.
                Assert.Equal(new[] { "1:1", "2:2" }, atualizador.Caixas.Select(c => c.NumeroDoCaixa + ":" + c.Filial));
                atualizador.EnviarCargaParcial(atualizador.Caixas[0], "Clientes");

                // Only the group's one table ends up requested in the checkout.
                Assert.Equal(new[] { "PCCLIENT" }, LojaDeTeste.TabelasDaCarga(caixa));
            }
        }

        [Fact]
        public void EnviarCargaTotalRecriaAsTabelasDoCaixa()
        {
            using (var caixa = LojaDeTeste.PrepararCaixa(LojaDeTeste.CaixaDois))
            {
                var registro = LojaDeTeste.Registro(TipoDeServidor.ServidorUnico, "ZALTEVEX", "zaltevex");
                var atualizador = NovoAtualizador(registro);
                // Reading carga_total.xml from the installation directory gives the table list
                // that the full load is expected to request.
                var esquema = Serializador.DeserializarDeArquivo<List<Tabela>>(Path.Combine(registro.DiretorioDeInstalacao, "carga_total.xml"));
                // Each table in that list gets a temporary copy in the checkout before the full
                // load runs.
                LojaDeTeste.CriarCopiasTemporarias(caixa, esquema);

                atualizador.EnviarCargaTotal(atualizador.Caixas.Single(c => c.NumeroDoCaixa == 2));

                // Every schema table, sorted by name, is requested in the checkout.
                Assert.Equal(esquema.Select(t => t.Nome).OrderBy(t => t), LojaDeTeste.TabelasDaCarga(caixa));
                // The shipped schema lists the same tables as the load window.
                var janela = new GerenciadorDeCarga(string.Empty);
                // This fills Tabelas, which is compared in file order with the schema read above.
                janela.CarregarEsquemaDeCargaListadeTabelas();
                Assert.Equal(janela.Tabelas.Select(t => t.Nome), esquema.Select(t => t.Nome));
                // The full load leaves PCVERSAOBD in the checkout with no rows.
                Assert.Equal(0, caixa.ConsultaPorSQL<object>("SELECT CODIGO FROM PCVERSAOBD").Count);
            }
        }

        [Fact]
        public void ObterNumeroCargaContaAsCargasDeHojeDoCaixa()
        {
            using (var caixa = LojaDeTeste.PrepararCaixa(LojaDeTeste.CaixaUm))
            {
                // Emptying PCQTDECARGA first leaves only the four rows inserted below.
                caixa.ExecutarScript("DELETE FROM PCQTDECARGA");
                caixa.Persistir(TipoPersistencia.Inserir, new PCQTDECARGA { Numcaixa = 1, Data = DateTime.Now });
                caixa.Persistir(TipoPersistencia.Inserir, new PCQTDECARGA { Numcaixa = 1, Data = DateTime.Now });
                caixa.Persistir(TipoPersistencia.Inserir, new PCQTDECARGA { Numcaixa = 1, Data = DateTime.Today.AddDays(-1) });
                caixa.Persistir(TipoPersistencia.Inserir, new PCQTDECARGA { Numcaixa = 9, Data = DateTime.Now });
                var atualizador = NovoAtualizador(LojaDeTeste.Registro(TipoDeServidor.ServidorUnico, "ZALTEVEX", "zaltevex"));

                // Only the two rows for checkout 1 dated today count; yesterday's row and the row
                // for checkout 9 are left out, which gives 2.
                Assert.Equal(2, atualizador.ObterNumeroCarga(atualizador.Caixas[0]));
            }
        }

        [Fact]
        public void AtualizarTabelasDoCaixaCriaSoAsTabelasNomeadas()
        {
            using (var caixa = LojaDeTeste.PrepararCaixa(LojaDeTeste.CaixaUm))
            {
                // Both tables are dropped, so only what the update is told to create will exist
                // afterwards.
                caixa.ExecutarScript("DROP TABLE IF EXISTS PCLOGCAIXA");
                caixa.ExecutarScript("DROP TABLE IF EXISTS PCQTDECARGA");
                var atualizador = NovoAtualizador(LojaDeTeste.Registro(TipoDeServidor.ServidorUnico, "ZALTEVEX", "zaltevex"));

                // NAOEXISTE matches no table, yet the call completes without an exception and
                // creates PCLOGCAIXA.
                atualizador.AtualizarTabelasDoCaixa(atualizador.Caixas[0], new[] { "PCLOGCAIXA", "NAOEXISTE" });

                Assert.Empty(caixa.CarregarLista(new PCLOGCAIXA()));
                // PCQTDECARGA was not named, so it is still missing and reading it raises
                // OracleException.
                Assert.Throws<Oracle.ManagedDataAccess.Client.OracleException>(() => caixa.CarregarLista(new PCQTDECARGA()));
            }
        }
    }
}
