/*
 * Coordinates sending table data to checkout terminals and to the local store database. The
 * terminal list is read from PCCAIXA joined with PCCAIXASFATURAMENTOAUTOSERV, and each row becomes
 * a ManipuladorDeCarga whose status events are relayed through this object's StatusModificado. The
 * table list comes from a serialized file or a fixed list and must be loaded before any send,
 * because the overloads without a table argument pass _tabelas as is. Sends run on the calling
 * thread or on a new unjoined thread per Async call, and each handler is locked while it loads.
 */
using ZalteVex.Definicoes.BancoDeDados;
using ZalteVex.Definicoes.Servidor;
using ZalteVex.EstruturaDeCaixas;
using ZalteVex.Utilidades;
using ZalteVex.Entidades.Winthor;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using ZalteVex.Persistencia.Oracle;
using System.Threading;

namespace ZalteVex.ServidorCarga.Definicoes
{
    public class GerenciadorDeCarga
    {
        private String _stringDeConexao;
        /// <summary>
        /// Null until one of the CarregarEsquemaDeCarga methods runs. The Tabelas getter returns
        /// this list itself, so callers can change what later loads send.
        /// </summary>
        private List<Tabela> _tabelas;
        private ManipuladorDeCarga _manipuladorLocal;
        private Registro _registro;
        /// <summary>
        /// Filled only by BuscarInformacoesDosCaixas. Every send to a terminal looks its handler up
        /// here, so while the list is empty those sends do nothing.
        /// </summary>
        private List<ManipuladorDeCarga> _manipuladores = new List<ManipuladorDeCarga>();

        public List<Tabela> Tabelas
        {
            get
            {
                return _tabelas;
            }
        }
        public ManipuladorDeCarga[] Manipuladores
        {
            get
            {
                return _manipuladores.ToArray();
            }
        }
        public ManipuladorDeCarga ManipuladorLocal
        {
            get
            {
                return _manipuladorLocal;
            }
        }

        /// <summary>
        /// Uses the given connection string directly and keeps no registry.
        /// BuscarInformacoesDosCaixas rereads the string from the registry, so it needs the other
        /// constructor. The local handler's status is not relayed by this constructor.
        /// </summary>
        public GerenciadorDeCarga(String stringDeConexao)
        {
            _stringDeConexao = stringDeConexao;
            _manipuladorLocal = new ManipuladorDeCarga(true, _stringDeConexao);
        }

        /// <summary>
        /// Reads the connection string from the registry before building the local handler. It then
        /// subscribes to that handler so its progress reaches this object's listeners.
        /// </summary>
        public GerenciadorDeCarga(Registro registro, String codigoDaFilial, int numeroDaRegiao)
        {
            _registro = registro;
            DefinirStringDeConexao();
            _manipuladorLocal = new ManipuladorDeCarga(true, _stringDeConexao);
            _manipuladorLocal.CodigoFilial = codigoDaFilial;
            _manipuladorLocal.NumeroDaRegiao = numeroDaRegiao;
            _manipuladorLocal.StatusModificado += manipulador_StatusModificado;
        }

        private void DefinirStringDeConexao()
        {
            _stringDeConexao = _registro.BancoDeDados.ObterStringDeConexao();
        }

        /// <summary>
        /// Replaces the table list with the deserialized one, keeping only the tables marked
        /// Selecionada.
        /// </summary>
        public void CarregarEsquemaDeCarga(String nomeDoArquivo)
        {
            _tabelas = Serializador.DeserializarDeArquivo<List<Tabela>>(nomeDoArquivo).Where(tab => tab.Selecionada).ToList();
        }

        /// <summary>
        /// Builds the table list from the fixed comma-separated names below, in that order. Each
        /// name becomes a plain table that is already marked selected.
        /// </summary>
        public void CarregarEsquemaDeCargaListadeTabelas()
        {
            _tabelas = new List<Tabela>();
            String tabelas = "PCCAIXA,PCCOB,PCEMPR,PCEMBALAGEM,PCCONSUM,PCBANCO,PCCLIENT,PCEST,PCPLPAGFILIAL,PCPLPAG,PCPLPAGCLI,PCPRACA,PCTABPR,PCTRIBUT,PCUSUARI,PCPRECOPROM,PCFORMPROD,PCAUTORI,PCFILIAL,PCATIVI," +
                "PCDESCONTO,PCTABTRIB,PCCIDADE,PCPRODFILIAL,PCMENSAGEMROTINA,PCOPERADORACARTAO,PCOPERADORACARTAOBIN,PCCONTATO,PCLIB,PCINDICEECF,PCPROMC,PCPROMI" +
                ",PCREGIAO,PCPRODUT,PCMARCA,PCTRIBNCMFILIAL,PCESTADO,PCPAIS,PCDESCONTOFIDELIDADE,PCINSCRICAOST,PCCARTAOCRM,PCCFO,PCPARCELDEPTO,PCBAIRRODELIV,PCDIAATAC" +
                ",PCALIQUOTACF,PCOFERTAPROGRAMADAI,PCOFERTAPROGRAMADAC,PCCLASSIFICMERC,PCCONTROI,PCFINALIZADORA,PCTRIBPISCOFINS,PCEXCECAOPISCOFINS,PCTABPRCLI,PCMETAPARAMFILIAL" +
                ",PCFORNEC,PCMENSAGEMNFE,PCROTINAI,PCPARAMFILIAL,PCPRECOCESTAC,PCPRECOCESTAI,PCROTINA,PCNOTIFICACOES,PCCONTRO,PCVASILHAMEEMB,PCCANCCARTAOSITEF,PCPLPAGRESTRICAO" +
                ",PCGRUPOSCAMPANHAI,PCGRUPOSCAMPANHAC,PCCADIMPRESSAO,PCDESCQUANT,PCEQUIPAMENTOSAT,PCLISTAPROD_TMP,PCTRIBPISCOFINSVIGENCIA,PCEXCECAOPISCOFINSVIGENCIA" +
                ",PCFWREPOSITORIO,PCFWLOGDEBUG,PCCESTEXCECAO,PCCESTCST,PCCESTPRODUTO,PCCEST,PCPRODCIAP,PCVERSAOBD";

            foreach (var tab in tabelas.Split(','))
                _tabelas.Add(new Tabela(TipoDaTabela.Tabela) { Nome = tab, Selecionada = true });
        }


        /// <summary>
        /// Returns null when the terminal is not found; a connection, query or password error is
        /// thrown to the caller. The handler is not added to _manipuladores, so AtualizarCaixa will
        /// not find it.
        /// </summary>
        public ManipuladorDeCarga BuscarInformacoesDoCaixa(int numeroDoCaixa)
        {
            try
            {
                StringBuilder sql = ObterConsultaDeCaixas();
                // The number is an int, so only digits are appended to the shared terminal query.
                sql.AppendLine(" AND PCCAIXA.NUMCAIXA = " + numeroDoCaixa.ToString());

                using (OracleConnection conexao = new OracleConnection(_stringDeConexao))
                {
                    conexao.Open();

                    using (OracleCommand cmd = conexao.CreateCommand())
                    {
                        cmd.CommandText = sql.ToString();
                        OracleDataReader leitor = cmd.ExecuteReader();

                        if (leitor.Read())
                        {
                            return CriarManipuladorDeCarga(leitor);
                        }
                        else
                            return null;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Rereads the connection string from the registry first. Terminals are appended without
        /// clearing the list, so a second call adds each terminal again, and AtualizarCaixa then
        /// uses the first match. A connection, query or password error is thrown to the caller.
        /// </summary>
        public void BuscarInformacoesDosCaixas()
        {
            DefinirStringDeConexao();

            try
            {
                StringBuilder sql = ObterConsultaDeCaixas();

                using (OracleConnection conexao = new OracleConnection(_stringDeConexao))
                {
                    conexao.Open();

                    using (OracleCommand cmd = conexao.CreateCommand())
                    {
                        cmd.CommandText = sql.ToString();
                        OracleDataReader leitor = cmd.ExecuteReader();

                        while (leitor.Read())
                        {
                            ManipuladorDeCarga manipulador = CriarManipuladorDeCarga(leitor);
                            _manipuladores.Add(manipulador);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The caller reports it: an unread terminal list would make later loads do nothing.
                throw;
            }
        }

        private ManipuladorDeCarga CriarManipuladorDeCarga(OracleDataReader leitor)
        {
            // Oracle descriptor with a fixed port of 1521. Host and service name come from the
            // row, and the query defaults the service to XE.
            String descritorDeConexao = @"(description=(address=(protocol=tcp)(host={0})(port=1521))(connect_data=(service_name={1})))";

            // The password column holds Base64 text that is decoded as UTF-8 here; the query's
            // default is encoded the same way so it decodes too. Ativo is true when DTFIM is null,
            // which the query's filter already requires for every row.
            var man = new ManipuladorDeCarga(false, String.Format(descritorDeConexao,
                leitor["ENDERECO"].ToString(),
                leitor["NOMESERVICOBANCO"].ToString()),
                leitor["USUARIOBANCO"].ToString(),
                Encoding.UTF8.GetString(Convert.FromBase64String(leitor["SENHABANCO"].ToString())))
            { NumeroDoCaixa = Convert.ToInt32(leitor["NUMCAIXA"]),
                CodigoFilial = leitor["CODFILIAL"].ToString(),
                Ativo = leitor["DTFIM"] == DBNull.Value || leitor["DTFIM"] == null ? true : false
            };


            man.StatusModificado += manipulador_StatusModificado;
            // Sets CodigoFilial again with the same column value. The region comes from the query,
            // which falls back to PCCONSUM.NUMREGIAOPADRAO when the terminal has none.
            man.CodigoFilial = leitor["CODFILIAL"].ToString();
            man.NumeroDaRegiao = Convert.ToInt32(leitor["NUMREGIAO"]);

            return man;
        }

        private StringBuilder ObterConsultaDeCaixas()
        {
            StringBuilder sql = new StringBuilder();

            // Joins terminals with their server settings and keeps only terminals with a null
            // DTFIM whose ATIVO is not 'N'. A null ATIVO is also dropped, because that comparison
            // is unknown in SQL. NVL fills in defaults for service, user and password. Callers may
            // append further AND clauses, as BuscarInformacoesDoCaixa does for one terminal.
            sql.AppendLine(
                @" 
                SELECT PCCAIXA.CODFILIAL,
                       NVL(PCCAIXA.NUMREGIAO,
                           (SELECT NUMREGIAOPADRAO FROM PCCONSUM)) NUMREGIAO,
       
                       NVL(PCCAIXASFATURAMENTOAUTOSERV.NOMESERVICOBANCO,
                           'XE') NOMESERVICOBANCO,
                       NVL(PCCAIXASFATURAMENTOAUTOSERV.USUARIOBANCO,
                           'CAIXA') USUARIOBANCO,
                       NVL(PCCAIXASFATURAMENTOAUTOSERV.SENHABANCO, '" + Convert.ToBase64String(Encoding.UTF8.GetBytes("CAIXA")) + @"') SENHABANCO,
       
                       PCCAIXASFATURAMENTOAUTOSERV.NUMCAIXA,
                       PCCAIXASFATURAMENTOAUTOSERV.ENDERECO,
                       PCCAIXA.DTFIM
                  FROM PCCAIXASFATURAMENTOAUTOSERV,
                       PCCAIXA
                 WHERE PCCAIXA.NUMCAIXA = PCCAIXASFATURAMENTOAUTOSERV.NUMCAIXA AND DTFIM IS NULL AND ATIVO <> 'N'"
               );

            return sql;
        }

        /// <summary>
        /// Relays a handler's status to this object's listeners on whatever thread raised it.
        /// </summary>
        void manipulador_StatusModificado(string texto, int percentual)
        {
            DoStatusModificado(texto, percentual);
        }

        public void EnviarCargaTotalAsync(int numeroDoCaixa)
        {
            // The terminal number is boxed as the thread argument and converted back in
            // EnviarCargaTotal. The thread is not joined, so failures surface only as status
            // messages from AtualizarCaixa.
            Thread thread = new Thread(EnviarCargaTotal);
            thread.Start(numeroDoCaixa);
        }

        private void EnviarCargaTotal(object numeroDoCaixa)
        {
            // Goes through AtualizarCaixa with _tabelas, which calls ExecutarCarga without the
            // full-load flag.
            AtualizarCaixa(Convert.ToInt32(numeroDoCaixa));
        }

        public void AtualizarCaixa(int numeroDoCaixa)
        {
            AtualizarCaixa(numeroDoCaixa, _tabelas);
        }

        /// <summary>
        /// The list lock is held for the whole load, so one call here blocks any other
        /// AtualizarCaixa call until it ends. Only the first handler with that number is used, and
        /// an unknown number does nothing and reports nothing. Errors are reported as status with
        /// percent 0 and are not rethrown.
        /// </summary>
        public void AtualizarCaixa(int numeroDoCaixa, List<Tabela> tabelas)
        {
            ManipuladorDeCarga man;
            lock (_manipuladores)
            {
                man = _manipuladores.Where(man2 => man2.NumeroDoCaixa == numeroDoCaixa).FirstOrDefault();
                if (man != null)
                    lock (man)
                    {
                        try
                        {
                            DoStatusModificado("Validando conexão" + Environment.NewLine, 0);
                            man.ExecutarCarga(tabelas);
                        }
                        catch (Exception ex)
                        {
                            DoStatusModificado(string.Format("Erro ao enviar carga para o caixa {0}: {1} - Verifique a conexão de REDE ou DBLINK.", man.NumeroDoCaixa, ex.Message), 0);
                        }
                    }
            }
        }

        public void EnviarCargaParaTodosOsCaixasAsync()
        {
            // Runs on a new thread that is not joined; progress arrives only through
            // StatusModificado.
            Thread thread = new Thread(EnviarCargaParaTodosOsCaixas);
            thread.Start();
        }

        public void EnviarCargaParaTodosOsCaixas()
        {
            // Walks the list without its lock and locks one handler at a time. A failing terminal
            // is reported, and the loop goes on to the next one.
            foreach (var man in _manipuladores)
                lock (man)
                {
                    try
                    {
                        DoStatusModificado("============================================================================", 0);
                        DoStatusModificado(Environment.NewLine, 0);
                        DoStatusModificado("==------------------------------------------------------------------------==", 0);
                        DoStatusModificado(Environment.NewLine, 0);
                        DoStatusModificado("Enviando carga para o caixa: " + man.NumeroDoCaixa.ToString(), 0);
                        DoStatusModificado(Environment.NewLine, 0);
                        DoStatusModificado(Environment.NewLine, 0);
                        man.ExecutarCarga(_tabelas);
                    }
                    catch (Exception ex)
                    {
                        DoStatusModificado(string.Format("Erro ao enviar carga para o caixa {0}:{2}{1}", man.NumeroDoCaixa, ex.Message, Environment.NewLine), 0);
                    }
                    DoStatusModificado(Environment.NewLine, 0);
                    DoStatusModificado("==------------------------------------------------------------------------==", 0);
                    DoStatusModificado(Environment.NewLine, 0);
                    DoStatusModificado(Environment.NewLine, 0);
                }
        }

        public void AtualizarBancoLocalAsync()
        {
            Thread thread = new Thread(AtualizarBancoLocal);
            thread.Start();
        }

        public void AtualizarBancoLocal()
        {
            // Locks the local handler so two local loads cannot overlap. Passing true makes
            // ExecutarCarga run the full load instead of the temporary one. Exceptions that
            // ExecutarCarga does not catch reach the caller, or end the thread in the Async form.
            lock (_manipuladorLocal)
            {
                _manipuladorLocal.ExecutarCarga(_tabelas, true);
            }
        }

        private void DoStatusModificado(String status, Int32 percentual)
        {
            // With no listener attached, the message is dropped.
            if (StatusModificado != null)
                StatusModificado(status, percentual);
        }

        public event AtualizarStatusEventHandler StatusModificado;
    }
}
