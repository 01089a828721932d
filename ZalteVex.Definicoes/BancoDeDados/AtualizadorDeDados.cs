using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

namespace ZalteVex.Definicoes.BancoDeDados
{
    /// <summary>
    /// Classe que vai realizar a atualização dos dados quando necessário e informar para 
    /// delegates os status da atualização.
    /// </summary>
    public class AtualizadorDeDados
    {

        /// <summary>
        /// One script builder per table, in the order of the list given to the constructor; every
        /// load walks this list in that order.
        /// </summary>
        private List<ConstrutorDeScript> _construtores;
        private IDbConnection _conexao;
        /// <summary>
        /// Set when the temporary phase starts and read for the final elapsed time. _parcial moves
        /// forward on each status message.
        /// </summary>
        private DateTime _inicioProcessamento;
        private DateTime _parcial;

        public event AtualizarStatusEventHandler StatusModificado;

        public AtualizadorDeDados(IDbConnection conexao, List<Tabela> tabelas, bool cargaDeLoja, string codigoFilial, int numeroRegiao)
        {
            _construtores = tabelas.Select(tabela => new ConstrutorDeScript(tabela, cargaDeLoja, codigoFilial, numeroRegiao)).ToList();
            _conexao = conexao;
        }

        /// <summary>
        /// Executa a carga de todas as tabelas da lista caso nenhuma tabela seja informada um processo de carga para
        /// todas as tabelas é executado.
        /// </summary>
        /// <param name="tabelas"></param>
        public void ExecutarCargaTotal(params string[] tabelas)
        {
            // The temporary phase runs first and resets the start time, so the final elapsed time
            // covers both phases. It clears the pccarga load dates of the selected tables.
            ExecutarCargaTotalTemporaria(tabelas);
            using (IDbCommand sql = _conexao.CreateCommand())
            {
                // Pending pccarga rows are removed, before any table is recreated, only for the
                // tables named (every table when none is named), the ones that get a new row.
                List<ConstrutorDeScript> construtoresUtilizados = _construtores.Where(construtor => tabelas.Length == 0 || tabelas.Contains(construtor.Tabela.Nome)).ToList();
                BloquearCargasNaoExecutadas(construtoresUtilizados);
                //Informar de passo em passo que operação esta sendo executada
                decimal quantidadeTabelas = tabelas.Length == 0 ? _construtores.Count : tabelas.Count();
                //Varrer a lista das tabelas e efetuar a carga caso necessária
                for (int contador = 0; contador < _construtores.Count; contador++)
                {
                    // Progress is computed the same way as in ExecutarCargaTotalTemporaria.
                    ConstrutorDeScript construtor = _construtores[contador];
                    //Verificar se existe algum registro marcado para execução na tabela escolhida pela interface gráfica. Se existir continuar a criação, se não, abortar.
                    DoStatusModificado("Executando carga da tabela " + construtor.Tabela.Nome, Convert.ToInt32(decimal.Truncate(Convert.ToDecimal(contador) / quantidadeTabelas * 100)));
                    // An empty filter selects every table.
                    if (tabelas.Length == 0 || tabelas.Contains(construtor.Tabela.Nome))
                    {
                        //Não joga erro se nao conseguir excluir a tabela, geralmente ocorre problema quando tenta excluir uma tabela que não existe
                        try
                        {
                            //Excluir a tabela
                            sql.CommandText = construtor.ObterScriptDeExclusao();
                            sql.ExecuteNonQuery();
                        }
                        catch { }
                        //Criar a tabela nova
                        sql.CommandText = construtor.ObterScriptDeCriacao();
                        // This needs the _TEMP copy to exist. An error here is not caught, so
                        // later tables are not recreated and no pccarga row is written.
                        sql.ExecuteNonQuery();
                    }
                }
                //Registrar todas as tabelas que fora marcadas para atualizar no banco local.
                InserirInformacoesDeTabelasDaCarga(construtoresUtilizados);
            }
            // Elapsed time counts from the start of the temporary phase.
            DoStatusModificado("Processo finalizado! Tempo gasto: " + (DateTime.Now - _inicioProcessamento).ToString(), 100);
        }

        public void ExecutarCargaTotalTemporaria(params string[] tabelas)
        {
            ExecutarCargaTotalTemporaria(false, tabelas);
        }

        /// <summary>
        /// Clears the pccarga load dates of each selected table. With registrarCargaParcial,
        /// pending pccarga rows of the selected tables are deleted first, and a new row is
        /// inserted for each of them.
        /// </summary>
        public void ExecutarCargaTotalTemporaria(bool registrarCargaParcial, params string[] tabelas)
        {
            _parcial = _inicioProcessamento = DateTime.Now;
            decimal quantidadeTabelas = tabelas.Length == 0 ? _construtores.Count : tabelas.Count();
            // The command is created outside a using and disposed in finally. If CreateCommand
            // throws, there is nothing to dispose.
            IDbCommand sql = _conexao.CreateCommand();
            try
            {
                List<ConstrutorDeScript> construtoresUtilizados = new List<ConstrutorDeScript>();
                if (registrarCargaParcial) BloquearCargasNaoExecutadas(_construtores.Where(construtor => tabelas.Length == 0 || tabelas.Contains(construtor.Tabela.Nome)).ToList());
                //Varrer a lista das tabelas e efetuar a carga caso necessária
                for (int contador = 0; contador < _construtores.Count; contador++)
                {
                    // Percent is the position in the full list over the number of tables asked
                    // for, truncated. With 8 tables and no filter, index 3 gives 3/8*100 = 37.5,
                    // shown as 37. An empty list never enters the loop, so a zero count is never
                    // divided.
                    ConstrutorDeScript construtor = _construtores[contador];
                    //Verificar se existe algum registro marcado para execução na tabela escolhida pela interface gráfica. Se existir continuar a criação, se não, abortar.
                    DoStatusModificado("Buscando dados da tabela " + construtor.Tabela.Nome, Convert.ToInt32(decimal.Truncate(Convert.ToDecimal(contador) / quantidadeTabelas * 100)));
                    if (tabelas.Length == 0 || tabelas.Contains(construtor.Tabela.Nome))
                    {
                        construtoresUtilizados.Add(construtor);
                        //Criar a tabela nova
                        sql.CommandText = construtor.ObterScriptDeCriacaoDeTabelaTemporaria();
                        sql.ExecuteNonQuery();
                    }
                }
                //Registrar todas as tabelas que fora marcadas para atualizar no banco local.
                if (registrarCargaParcial) InserirInformacoesDeTabelasDaCarga(construtoresUtilizados);
            }
            finally
            {
                if (sql != null)
                {
                    sql.Dispose();
                }
            }
            // When called from ExecutarCargaTotal, this reports 100 before the recreation phase
            // starts.
            DoStatusModificado("Processo finalizado! Tempo gasto: " + (DateTime.Now - _inicioProcessamento).ToString(), 100);
        }

        /// <summary>
        /// Insere a informação da tabela da carga na tabela de controle de cargas.
        /// </summary>
        private void InserirInformacoesDeTabelasDaCarga(List<ConstrutorDeScript> construtoresUtilizados)
        {
            InserirInformacoesDeTabelasDaCarga(construtoresUtilizados, false);
        }
        /// <summary>
        /// Insere a informação da tabela da carga na tabela de controle de cargas.
        /// </summary>
        private void InserirInformacoesDeTabelasDaCarga(List<ConstrutorDeScript> construtoresUtilizados, bool registrarComoCargaTotal)
        {
            using (IDbCommand sql = _conexao.CreateCommand())
            {
                foreach (ConstrutorDeScript construtor in construtoresUtilizados)
                {
                    // Doubling apostrophes keeps the name inside the SQL literal, and a null name
                    // is recorded as empty. The same name fills both origin and destination.
                    string nome = (construtor.Tabela.Nome ?? string.Empty).Replace("'", "''");
                    sql.CommandText = string.Format("insert into pccarga (tabelaorigem,tabeladestino) values ('{0}','{1}')", nome, nome);
                    sql.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Locks the pending rows, then deletes those whose tabeladestino is one of the given
        /// tables. Rows with datacargadefinitiva set are kept. Tables A and O'B give "... in
        /// ('A','O''B')".
        /// </summary>
        private void BloquearCargasNaoExecutadas(List<ConstrutorDeScript> construtoresUtilizados)
        {
            using (IDbCommand sql = _conexao.CreateCommand())
            {
                // The lock on the selected rows lasts until the connection's transaction ends.
                sql.CommandText = "select * from pccarga where datacargadefinitiva is null for update";
                sql.ExecuteNonQuery();
                StringBuilder script = new StringBuilder();
                foreach (ConstrutorDeScript construtor in construtoresUtilizados)
                {
                    if (script.Length == 0)
                    {
                        script.Append("'");
                        script.Append((construtor.Tabela.Nome ?? string.Empty).Replace("'", "''"));
                        script.Append("'");
                    }
                    else
                    {
                        script.Append(",");
                        script.Append("'");
                        script.Append((construtor.Tabela.Nome ?? string.Empty).Replace("'", "''"));
                        script.Append("'");
                    }
                }
                script.Insert(0, "delete from pccarga where datacargadefinitiva is null and tabeladestino in (");
                script.Append(")");
                sql.CommandText = script.ToString();
                sql.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Executa a carga parcial em todas as tabelas carregadas no momento, caso nenhuma tabela seja informada um processo de carga para
        /// todas as tabelas é executado.
        /// </summary>
        /// <param name="tabelas"></param>
        public void ExecutarCargaParcial(params string[] tabelas)
        {
            // Runs one merge per selected table against the server copy. It reports no progress
            // and writes nothing to pccarga.
            using (IDbCommand sql = _conexao.CreateCommand())
            {
                //Varrer a lista das tabelas e efetuar a carga caso necessária
                foreach (ConstrutorDeScript construtor in _construtores)
                {
                    if (tabelas.Length == 0 || tabelas.Contains(construtor.Tabela.Nome))
                    {
                        sql.CommandText = construtor.ObterScriptAtualizacaoParcial();
                        sql.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Each message carries the time since the previous message, then restarts that clock.
        /// Status is padded to 55 characters and time to 16, and a newline is appended so listeners
        /// can add messages as lines.
        /// </summary>
        private void DoStatusModificado(string status, int percentual)
        {
            if (StatusModificado != null) StatusModificado(string.Format("{0,-55} - ({1,-16}){2}", status, (DateTime.Now - _parcial).ToString(), Environment.NewLine), percentual);
            _parcial = DateTime.Now;
        }
    }
}
