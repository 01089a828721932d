using System;
using System.Collections.Generic;
using System.Linq;
using Oracle.ManagedDataAccess.Client;
using Xunit;
using ZalteVex.Definicoes.BancoDeDados;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Tests.Persistencia;

namespace ZalteVex.Tests.BancoDeDados
{
    /// <summary>
    /// ZalteVex.Definicoes's load engine on a checkout's database: the stand-in the test command starts at
    /// 127.0.0.2:1521 (user CAIXA), reached with the descriptor ZalteVex.ServidorCarga.Definicoes builds for a checkout.
    /// </summary>
    public class AtualizadorDeDadosTests : IDisposable
    {
        private const string Caixa =
            "Data source=(description=(address=(protocol=tcp)(host=127.0.0.2)(port=1521))(connect_data=(service_name=XE)));User id=CAIXA;Password=CAIXA";

        /// <summary>
        /// xUnit builds a new test object for each test, so each test gets its own persistence
        /// instance, and Dispose releases it.
        /// </summary>
        private readonly IPersistencia _persistencia = PersistenciaOracle.NovaInstancia(Caixa);

        public AtualizadorDeDadosTests()
        {
            _persistencia.ValidarObjetoNoBanco(new[] { typeof(PCCARGA), typeof(PCFILIAL) }, new ObservadorDeTeste());
            // Both tables start empty for every test, so each row a test counts was either
            // inserted by that test or written by the load. PCFILIAL_TEMP is not cleared here,
            // which is why the tests that need it drop it first.
            _persistencia.ExecutarScript("DELETE FROM PCCARGA");
            _persistencia.ExecutarScript("DELETE FROM PCFILIAL");
        }

        public void Dispose()
        {
            _persistencia.Dispose();
        }

        private static List<Tabela> Tabelas(params string[] nomes)
        {
            // Each Tabela has only Nome set; the load works from these names.
            return nomes.Select(nome => new Tabela { Nome = nome }).ToList();
        }

        private void ExecutarNoCaixa(Action<AtualizadorDeDados> carga, List<Tabela> tabelas)
        {
            // This is a connection separate from _persistencia's. It is closed when the using
            // block ends, so the load must finish inside the callback; the assertions then read
            // through _persistencia.
            using (var conexao = new OracleConnection(Caixa))
            {
                conexao.Open();
                carga(new AtualizadorDeDados(conexao, tabelas, false, "1", 1));
            }
        }

        [Fact]
        public void CargaTemporariaRegistraUmaCargaPorTabelaELimpaAsPendentes()
        {
            var ontem = DateTime.Today.AddDays(-1);
            _persistencia.Persistir(TipoPersistencia.Inserir, new PCCARGA { Tabelaorigem = "PCFILIAL", Tabeladestino = "PCFILIAL", Datacargatemporaria = ontem });
            _persistencia.Persistir(TipoPersistencia.Inserir, new PCCARGA { Tabelaorigem = "PCPRODUT", Tabeladestino = "PCPRODUT", Datacargatemporaria = ontem, Datacargadefinitiva = ontem });
            _persistencia.Persistir(TipoPersistencia.Inserir, new PCCARGA { Tabelaorigem = "PCCLIENT", Tabeladestino = "PCCLIENT", Datacargatemporaria = ontem });

            ExecutarNoCaixa(atualizador => atualizador.ExecutarCargaTotalTemporaria(true), Tabelas("PCFILIAL", "PCPRODUT"));

            var cargas = _persistencia.CarregarLista(new PCCARGA());
            // The pending PCFILIAL row is gone; the finished PCPRODUT row stays, its dates cleared;
            // each table of the load gets one new row; PCCLIENT, not in the load, is untouched.
            Assert.Single(cargas, c => c.Tabeladestino == "PCFILIAL" && c.Datacargatemporaria == null);
            // Both PCPRODUT rows count: the seeded finished row with its dates cleared, and the
            // new row the load writes.
            Assert.Equal(2, cargas.Count(c => c.Tabeladestino == "PCPRODUT" && c.Datacargatemporaria == null && c.Datacargadefinitiva == null));
            Assert.Single(cargas, c => c.Tabeladestino == "PCCLIENT" && c.Datacargatemporaria == ontem);
            // The total is 1 new PCFILIAL row + 2 PCPRODUT rows + 1 untouched PCCLIENT row = 4.
            // The deleted pending PCFILIAL row is not among them.
            Assert.Equal(4, cargas.Count);
        }

        [Fact]
        public void CargaTotalRecriaATabelaAPartirDaCopiaTemporaria()
        {
            _persistencia.Persistir(TipoPersistencia.Inserir, new PCFILIAL { Codigo = "1", Razaosocial = "MATRIZ NOVA" });
            _persistencia.Persistir(TipoPersistencia.Inserir, new PCFILIAL { Codigo = "2", Razaosocial = "FILIAL NOVA" });
            // An OracleException is swallowed when the drop fails, for example when no earlier run
            // left PCFILIAL_TEMP behind.
            try { _persistencia.ExecutarScript("DROP TABLE PCFILIAL_TEMP"); } catch (OracleException) { }
            // The copy takes the two "NOVA" rows just inserted. PCFILIAL is then reset to a single
            // "ANTIGA" row, so only a load from the copy can produce the names asserted below.
            _persistencia.ExecutarScript("CREATE TABLE PCFILIAL_TEMP AS SELECT * FROM PCFILIAL");
            _persistencia.ExecutarScript("DELETE FROM PCFILIAL");
            _persistencia.Persistir(TipoPersistencia.Inserir, new PCFILIAL { Codigo = "1", Razaosocial = "MATRIZ ANTIGA" });

            ExecutarNoCaixa(atualizador => atualizador.ExecutarCargaTotal(), Tabelas("PCFILIAL"));

            var filiais = _persistencia.CarregarLista(new PCFILIAL()).OrderBy(f => f.Codigo).ToList();
            // Ordering by Codigo puts "1" before "2". An "ANTIGA" name or a third row would show
            // that the table was not rebuilt from the copy.
            Assert.Equal(new[] { "MATRIZ NOVA", "FILIAL NOVA" }, filiais.Select(f => f.Razaosocial));
            // PCCARGA was emptied by the constructor, so this single row for PCFILIAL is the one
            // the load wrote.
            Assert.Single(_persistencia.CarregarLista<PCCARGA>(c => c.Tabeladestino == "PCFILIAL"));
        }

        [Fact]
        public void CargaTotalDeUmaTabelaDaListaRegistraSoEla()
        {
            var ontem = DateTime.Today.AddDays(-1);
            _persistencia.Persistir(TipoPersistencia.Inserir, new PCCARGA { Tabelaorigem = "PCPRODUT", Tabeladestino = "PCPRODUT", Datacargatemporaria = ontem });
            try { _persistencia.ExecutarScript("DROP TABLE PCFILIAL_TEMP"); } catch (OracleException) { }
            // PCFILIAL is empty at this point, so the copy is empty too. This test checks only the
            // PCCARGA rows, not the rebuilt table.
            _persistencia.ExecutarScript("CREATE TABLE PCFILIAL_TEMP AS SELECT * FROM PCFILIAL");

            ExecutarNoCaixa(atualizador => atualizador.ExecutarCargaTotal("PCFILIAL"), Tabelas("PCFILIAL", "PCPRODUT"));

            // PCPRODUT, in the list but not recreated, keeps its pending row and gets no new one.
            var cargas = _persistencia.CarregarLista(new PCCARGA());
            Assert.Single(cargas, c => c.Tabeladestino == "PCFILIAL" && c.Datacargatemporaria == null);
            Assert.Single(cargas, c => c.Tabeladestino == "PCPRODUT" && c.Datacargatemporaria == ontem);
            // The total of 2 is the one new PCFILIAL row plus the seeded PCPRODUT row.
            Assert.Equal(2, cargas.Count);
        }

        [Fact]
        public void CargaTemporariaDeUmaTabelaDaListaMantemAsPendentesDasOutras()
        {
            var ontem = DateTime.Today.AddDays(-1);
            _persistencia.Persistir(TipoPersistencia.Inserir, new PCCARGA { Tabelaorigem = "PCPRODUT", Tabeladestino = "PCPRODUT", Datacargatemporaria = ontem });

            ExecutarNoCaixa(atualizador => atualizador.ExecutarCargaTotalTemporaria(true, "PCFILIAL"), Tabelas("PCFILIAL", "PCPRODUT"));

            var cargas = _persistencia.CarregarLista(new PCCARGA());
            Assert.Single(cargas, c => c.Tabeladestino == "PCFILIAL");
            // No total is asserted here, so rows other than these two are not checked.
            Assert.Single(cargas, c => c.Tabeladestino == "PCPRODUT" && c.Datacargatemporaria == ontem);
        }

        [Fact]
        public void CargaParcialAtualizaOsCamposSemAChave()
        {
            var tabela = new Tabela { Nome = "PCFILIAL" };
            tabela.Campos = new[] { new Coluna { COLUMN_NAME = "CODIGO", CHAVE = "Sim" }, new Coluna { COLUMN_NAME = "RAZAOSOCIAL", CHAVE = "Não" } };
            tabela.CamposCaixa.Add("RAZAOSOCIAL");
            tabela.AtualizarListaDeCamposSelecionados();

            // The script is built without touching the database; everything after this point is
            // string checks.
            var script = new ConstrutorDeScript(tabela, false, "1", 1).ObterScriptAtualizacaoParcial();

            // The key matched in the ON clause is inserted but not updated.
            var atualizacao = script.Substring(script.IndexOf("update set"), script.IndexOf("when not matched") - script.IndexOf("update set"));
            Assert.Contains("tabela_destino.RAZAOSOCIAL = tabela_origem.RAZAOSOCIAL", atualizacao);
            Assert.DoesNotContain("CODIGO", atualizacao);
            // The insert branch after "when not matched" still takes the key from the source row.
            Assert.Contains("tabela_origem.CODIGO", script.Substring(script.IndexOf("when not matched")));
        }

        [Fact]
        public void ColunasDeDuasTabelasLidasComOMesmoComando()
        {
            using (var conexao = new OracleConnection(Caixa))
            using (var sql = conexao.CreateCommand())
            {
                conexao.Open();
                // Oracle's dictionary views as tables of this session: PCFILIAL keyed on CODIGO.
                foreach (var comando in new[]
                {
                    "CREATE TEMPORARY TABLE USER_TAB_COLS (TABLE_NAME VARCHAR2(30), COLUMN_NAME VARCHAR2(30), DATA_TYPE VARCHAR2(30), DATA_LENGTH NUMBER, DATA_PRECISION NUMBER, DATA_SCALE NUMBER, NULLABLE VARCHAR2(1))",
                    "CREATE TEMPORARY TABLE USER_IND_COLUMNS (TABLE_NAME VARCHAR2(30), INDEX_NAME VARCHAR2(30), COLUMN_NAME VARCHAR2(30))",
                    "CREATE TEMPORARY TABLE USER_CONSTRAINTS (TABLE_NAME VARCHAR2(30), INDEX_NAME VARCHAR2(30), CONSTRAINT_TYPE VARCHAR2(1))",
                    "INSERT INTO USER_TAB_COLS VALUES ('PCFILIAL', 'CODIGO', 'VARCHAR2', 2, NULL, NULL, 'N'), ('PCCOB', 'CODCOB', 'VARCHAR2', 4, NULL, NULL, 'N')",
                    "INSERT INTO USER_IND_COLUMNS VALUES ('PCFILIAL', 'PK_PCFILIAL', 'CODIGO')",
                    "INSERT INTO USER_CONSTRAINTS VALUES ('PCFILIAL', 'PK_PCFILIAL', 'P')"
                })
                {
                    sql.CommandText = comando;
                    sql.ExecuteNonQuery();
                }

                var filial = Coluna.ObterColunas(sql, new Tabela { Nome = "PCFILIAL" }).Single();
                var cobranca = Coluna.ObterColunas(sql, new Tabela { Nome = "PCCOB" }).Single();

                // The expected text is built from the name, the type and DATA_LENGTH 2 in
                // parentheses, followed by a newline.
                Assert.Equal("CODIGO VARCHAR2 (2)" + Environment.NewLine, filial.ToString());
                Assert.True(filial.EhChavePrimaria);
                Assert.Equal("CODCOB", cobranca.COLUMN_NAME);
                // PCCOB has no rows in USER_IND_COLUMNS or USER_CONSTRAINTS, so its column is not
                // a primary key.
                Assert.False(cobranca.EhChavePrimaria);
            }
        }
    }
}
