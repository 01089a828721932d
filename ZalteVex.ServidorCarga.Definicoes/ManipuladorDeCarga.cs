/*
 * Runs a data load against one Oracle database, either a terminal's or the store's own, and
 * reports progress through StatusModificado. ExecutarCarga opens a connection, records which
 * schema objects are valid, hands the tables to AtualizadorDeDados, then recompiles the objects
 * the load left invalid. Other members truncate or drop tables, check a database link and count
 * today's loads. As IObservadorAtualizacao, it also turns persistence messages into status events.
 */
using ZalteVex.Definicoes.BancoDeDados;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.ServidorCarga.Definicoes;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ZalteVex.ServidorCarga.Definicoes
{
    public class ManipuladorDeCarga : IObservadorAtualizacao
    {
        private String _stringDeConexao;
        /// <summary>
        /// Passed on to AtualizadorDeDados. GerenciadorDeCarga sets it true only for the local
        /// store handler and false for terminals.
        /// </summary>
        private Boolean _cargaDeLoja;

        public String StringDeConexao
        {
            get
            {
                return _stringDeConexao;
            }
        }
        public Int32 NumeroDoCaixa { get; set; }
        public Int32 NumeroDaRegiao { get; set; }
        public string CodigoFilial { get; set; }
        public Boolean Ativo { get; set; }

        public ManipuladorDeCarga(Boolean cargaDeLoja, String stringDeConexao)
        {
            _cargaDeLoja = cargaDeLoja;
            _stringDeConexao = stringDeConexao;
        }

        public ManipuladorDeCarga(Boolean cargaDeLoja, String servidor, String usuario, String senha)
        {
            _cargaDeLoja = cargaDeLoja;
            // Builds a key=value connection string. The servidor value may be a full connect
            // descriptor, as GerenciadorDeCarga passes.
            _stringDeConexao = String.Format("Data source={0};User id={1};Password={2}", servidor, usuario, senha);
        }

        public void ExecutarCarga(List<Tabela> tabelas)
        {
            ExecutarCarga(tabelas, false);
        }

        public void ExecutarCarga(List<Tabela> tabelas, bool cargaTotal)
        {
            using (OracleConnection conexao = CriarConexao())
            {
                conexao.Open();

                // AtualizadorDeDados receives the connection, the store flag, the branch and the
                // region. Its events are relayed only if someone is listening at this moment, so
                // listeners added later miss them.
                AtualizadorDeDados atualizador = new AtualizadorDeDados(conexao, tabelas, _cargaDeLoja, CodigoFilial, NumeroDaRegiao);
                if (StatusModificado != null)
                    atualizador.StatusModificado += DoStatusModificado;

                // Snapshot taken before the load, so the cleanup can tell which invalid objects
                // became invalid during it.
                List<String> objetosValidosDoBanco = BuscarObjetosValidos(conexao);
                try
                {
                    // With cargaTotal false (the one-argument overload), the temporary load runs
                    // with true; with cargaTotal true, the full load runs. Both receive an empty
                    // array.
                    if (!cargaTotal)
                        atualizador.ExecutarCargaTotalTemporaria(true, new String[0]);
                    else
                        atualizador.ExecutarCargaTotal(new String[0]);

                }
                catch (Exception ex)
                {
                    // A load error is reported as status and not rethrown, so callers such as
                    // AtualizarCaixa never see it. Errors from opening the connection or reading
                    // the valid objects still propagate.
                    DoStatusModificado(Environment.NewLine + Environment.NewLine + "    " + ex.Message, 0);
                }
                finally
                {
                    // Runs even after a failed load, so objects it left invalid are still
                    // recompiled.
                    RecompilarObjetosInvalidos(conexao, objetosValidosDoBanco);
                }
            }
        }

        private void RecompilarObjetosInvalidos(OracleConnection conexao, List<String> objetosValidosDoBanco)
        {
            List<String[]> objetosInvalidos = new List<String[]>();
            DoStatusModificado(Environment.NewLine + Environment.NewLine + "Executando lenvantamento de objetos inválidos" + Environment.NewLine, 0);
            using (OracleCommand cmd = conexao.CreateCommand())
            {
                cmd.CommandText = @"select object_name, object_type from user_objects where status = 'INVALID'";
                using (OracleDataReader leitor = cmd.ExecuteReader())
                {
                    while (leitor.Read())
                        objetosInvalidos.Add(new String[] { leitor[0].ToString(), leitor[1].ToString() });
                }
            }

            using (OracleCommand cmd = conexao.CreateCommand())
            {
                // Keeps only invalid objects whose name appears in the snapshot of valid ones.
                // Names are compared without their type, and objects that were already invalid
                // before the load are left alone.
                var sqlsParaExecutar = objetosInvalidos.Where(invalido => objetosValidosDoBanco.Contains(invalido[0])).ToArray();
                if (sqlsParaExecutar.Count() > 0)
                {
                    DoStatusModificado(Environment.NewLine + "  Encontrados  " + sqlsParaExecutar.Count() + " objetos inválidos", 0);
                    int numeroTotal = sqlsParaExecutar.Count();
                    for (int i = 0; i < sqlsParaExecutar.Count(); i++)
                    {
                        String[] sql = sqlsParaExecutar[i];
                        // PACKAGE BODY becomes package, so the statement is alter package X
                        // compile, which compiles the spec and the body together.
                        String tipo = sql[1].Replace("PACKAGE BODY", "PACKAGE").ToLower();
                        cmd.CommandText = "alter " + tipo + " " + sql[0] + " compile";
                        try
                        {
                            // The percent is sent before each object runs. With 3 objects, i = 0,
                            // 1, 2 gives 0, 33, 66, so 100 is never sent. A failed recompile is
                            // ignored and the loop continues.
                            DoStatusModificado(Environment.NewLine + "  Recompilando " + tipo + " " + sql[0], Convert.ToInt32(decimal.Truncate((Convert.ToDecimal(i) / numeroTotal) * 100)));
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        { }
                    }
                }
                else
                    DoStatusModificado(Environment.NewLine + "  Nenhum objeto inválido encontrado", 0);
            }
            DoStatusModificado(Environment.NewLine, 0);
        }

        private List<String> BuscarObjetosValidos(OracleConnection conexao)
        {
            DoStatusModificado(Environment.NewLine + "Executando lenvantamento de objetos válidos", 0);
            List<String> objetosValidos = new List<String>();
            using (OracleCommand cmd = conexao.CreateCommand())
            {
                // Collects names only, and RecompilarObjetosInvalidos matches by name alone.
                cmd.CommandText = @"select object_name from user_objects where status = 'VALID'";
                using (OracleDataReader leitor = cmd.ExecuteReader())
                {
                    while (leitor.Read())
                        objetosValidos.Add(leitor[0].ToString());
                }
            }
            if (objetosValidos.Count > 0)
                DoStatusModificado(Environment.NewLine + "  " + objetosValidos.Count.ToString() + " objetos válidos encontrados" + Environment.NewLine, 0);
            DoStatusModificado(Environment.NewLine, 0);
            return objetosValidos;
        }

        private OracleConnection CriarConexao()
        {
            return new OracleConnection(_stringDeConexao);
        }

        private void DoStatusModificado(String status, Int32 percentual)
        {
            if (StatusModificado != null)
                StatusModificado(status, percentual);
        }

        public event AtualizarStatusEventHandler StatusModificado;

        public void LimparTabelas(List<Tabela> tabelas)
        {
            ExecutarDML(tabelas, "truncate table {0}");
        }

        public void RemoverTabelas(List<Tabela> tabelas)
        {
            ExecutarDML(tabelas, "drop table {0}");
        }

        /// <summary>
        /// Runs the script once per table, in list order, on one connection. The first failure
        /// throws, and tables already truncated or dropped stay that way, since Oracle DDL commits
        /// at once. Names are inserted as plain text, without quoting.
        /// </summary>
        private void ExecutarDML(List<Tabela> tabelas, String script)
        {
            using (OracleConnection conexao = CriarConexao())
            {
                conexao.Open();
                using (OracleCommand cmd = conexao.CreateCommand())
                {
                    foreach (var tabela in tabelas)
                    {
                        cmd.CommandText = String.Format(script, tabela.Nome);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// True only when the HOST of the link found with DBLSERVIDOR in its name equals the given
        /// text. With no such link, an empty string is compared. Any connection or query error
        /// gives false.
        /// </summary>
        public bool DBLinkValido(String stringDeIdentificacao)
        {
            bool permitido = false;
            using (OracleConnection conexao = CriarConexao())
            {
                try
                {
                    conexao.Open();
                    using (OracleCommand cmd = conexao.CreateCommand())
                    {
                        cmd.CommandText = "SELECT HOST FROM USER_DB_LINKS WHERE DB_LINK LIKE '%DBLSERVIDOR%'";
                        permitido = (cmd.ExecuteScalar() ?? String.Empty).ToString() == stringDeIdentificacao;
                    }
                }
                catch
                {
                    //Nada a fazer
                }
            }
            return permitido;
        }

        public int ObterNumeroCarga()
        {
            int cargaNumero = 0;
            using (OracleConnection conexao = CriarConexao())
            {
                try
                {
                    conexao.Open();
                    using (OracleCommand cmd = conexao.CreateCommand())
                    {
                        // Counts the PCQTDECARGA rows for this terminal whose date is today by the
                        // database clock.
                        cmd.CommandText = String.Format(@"SELECT COUNT(*) FROM PCQTDECARGA WHERE NUMCAIXA={0} AND trunc(DATA) = trunc(SYSDATE)", NumeroDoCaixa);
                        cargaNumero = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                }
                catch
                {
                    // -1 tells a failure apart from a count of zero.
                    cargaNumero = -1;
                }
            }
            return cargaNumero;
        }

        public bool CriarDBLink(String stringDeIdentificacao, String usuario, String senha)
        {
            return true;
        }

        /// <summary>
        /// Passes this handler as the observer, so Registrar and RegistrarPercentualAndamento
        /// receive the persistence messages. The persistence object is disposed afterwards.
        /// </summary>
        public void AtualizarTabelas(Type[] tabelas)
        {
            using (IPersistencia persistencia = PersistenciaOracle.NovaInstancia(_stringDeConexao))
            {
                persistencia.ValidarObjetoNoBanco(tabelas, this);
            }
        }

        public void Registrar(string texto)
        {
            // A percent of -1 marks a text-only message.
            DoStatusModificado(texto + Environment.NewLine, -1);
        }

        /// <summary>
        /// Uses integer math, so parcial 1 of total 3 gives 33. A total of 0 throws
        /// DivideByZeroException.
        /// </summary>
        public void RegistrarPercentualAndamento(int parcial, int total)
        {
            // Sends null text with parcial as a percent of total, so listeners must accept null text.
            DoStatusModificado(null, parcial * 100 / total);
        }
    }
}
