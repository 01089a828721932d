using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ZalteVex.Definicoes.BancoDeDados;
using ZalteVex.Definicoes.Servidor;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Tests.Persistencia;

namespace ZalteVex.Tests.ServidorCarga
{
    /// <summary>
    /// The stand-ins the test command starts: the central database (127.0.0.1, user ZALTEVEX),
    /// two checkouts (127.0.0.2 and 127.0.0.3, user CAIXA) and a store server's database (127.0.0.1,
    /// user LOJA).
    /// </summary>
    internal static class LojaDeTeste
    {
        internal const string Central = BancoDeTeste.StringDeConexao;
        internal const string CaixaUm = "127.0.0.2";
        internal const string CaixaDois = "127.0.0.3";

        /// <summary>A checkout's database, reached the way ZalteVex.ServidorCarga.Definicoes reaches it.</summary>
        internal static string Caixa(string endereco)
        {
            return "Data source=(description=(address=(protocol=tcp)(host=" + endereco + ")(port=1521))(connect_data=(service_name=XE)));User id=CAIXA;Password=CAIXA";
        }

        /// <summary>Settings of a load server whose own database is user/senha at 127.0.0.1.</summary>
        internal static Registro Registro(TipoDeServidor tipo, string usuario, string senha)
        {
            var registro = ZalteVex.Definicoes.Servidor.Registro.CarregarConfiguracoes();
            registro.TipoDeServidor = tipo;
            registro.BancoDeDados = new ZalteVex.Definicoes.Servidor.BancoDeDados
            {
                DefinicaoSimples = false, Endereco = "127.0.0.1", Porta = "1521", NomeDoServico = "XE", TipoServico = "SERVICE_NAME",
                Usuario = usuario, Senha = senha, StringDeConexao = string.Empty
            };
            return registro;
        }

        /// <summary>
        /// The central database with checkout 1 of branch 1 at 127.0.0.2 and checkout 2 of branch 2
        /// at 127.0.0.3, both active, plus checkout 3 ended and checkout 4 blocked.
        /// </summary>
        internal static void PrepararCentral()
        {
            using (var central = PersistenciaOracle.NovaInstancia(Central))
            {
                var tabelas = new[] { typeof(PCCAIXA), typeof(PCCAIXASFATURAMENTOAUTOSERV), typeof(PCSERVIDORDELOJA), typeof(PCCONSUM) };
                central.ValidarObjetoNoBanco(tabelas, new ObservadorDeTeste());
                foreach (var tabela in tabelas)
                {
                    central.ExecutarScript("DELETE FROM " + tabela.Name);
                }
                central.Persistir(TipoPersistencia.Inserir, new PCCONSUM { Numregiaopadrao = 1 });
                central.Persistir(TipoPersistencia.Inserir, new PCCAIXA { Numcaixa = 1, Codfilial = "1" });
                central.Persistir(TipoPersistencia.Inserir, new PCCAIXA { Numcaixa = 2, Codfilial = "2", Numregiao = 2 });
                central.Persistir(TipoPersistencia.Inserir, new PCCAIXA { Numcaixa = 3, Codfilial = "1", Dtfim = System.DateTime.Today });
                central.Persistir(TipoPersistencia.Inserir, new PCCAIXA { Numcaixa = 4, Codfilial = "1" });
                central.Persistir(TipoPersistencia.Inserir, new PCCAIXASFATURAMENTOAUTOSERV { Numcaixa = 1, Ativo = "S", Endereco = CaixaUm });
                central.Persistir(TipoPersistencia.Inserir, new PCCAIXASFATURAMENTOAUTOSERV { Numcaixa = 2, Ativo = "S", Endereco = CaixaDois });
                central.Persistir(TipoPersistencia.Inserir, new PCCAIXASFATURAMENTOAUTOSERV { Numcaixa = 3, Ativo = "S", Endereco = CaixaDois });
                central.Persistir(TipoPersistencia.Inserir, new PCCAIXASFATURAMENTOAUTOSERV { Numcaixa = 4, Ativo = "N", Endereco = CaixaDois });
            }
        }

        /// <summary>The tables ZalteVex.ServidorCarga's "Atualizar Estruturas do Banco" makes on a checkout.</summary>
        internal static Type[] TabelasDoCaixa()
        {
            using (var atualizacao = new ZalteVex.ServidorCarga.frmAtualizacaoTabelas())
            {
                atualizacao.ListarTabelas(false);
                return ((List<Type>)atualizacao.GetType().GetField("_tabelas", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(atualizacao)).ToArray();
            }
        }

        /// <summary>A checkout's database with the checkout tables and no load requests.</summary>
        internal static IPersistencia PrepararCaixa(string endereco)
        {
            var caixa = PersistenciaOracle.NovaInstancia(Caixa(endereco));
            caixa.ValidarObjetoNoBanco(TabelasDoCaixa(), new ObservadorDeTeste());
            caixa.ExecutarScript("DELETE FROM PCCARGA");
            return caixa;
        }

        /// <summary>The _TEMP copy of each table, as the ERP leaves it for a full load.</summary>
        internal static void CriarCopiasTemporarias(IPersistencia persistencia, IEnumerable<Tabela> tabelas)
        {
            foreach (var tabela in tabelas)
            {
                persistencia.ExecutarScript("DROP TABLE IF EXISTS " + tabela.ObterNomeTemporario());
                persistencia.ExecutarScript("CREATE TABLE " + tabela.ObterNomeTemporario() + " (CODIGO NUMBER)");
            }
        }

        /// <summary>The tables a load request was written for.</summary>
        internal static string[] TabelasDaCarga(IPersistencia persistencia)
        {
            return persistencia.CarregarLista(new ZalteVex.Entidades.Caixa.PCCARGA()).Select(c => c.Tabeladestino).OrderBy(t => t).ToArray();
        }
    }
}
