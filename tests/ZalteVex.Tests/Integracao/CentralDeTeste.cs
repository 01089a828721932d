/*
 * Points the program's Registro instance at the local test database and prepares that database for
 * each integration test. Preparar builds a connection from Registro, makes the tables of both
 * PropagadorDeEntidade sets exist, deletes every row in them and seeds the PCCONSUM counters.
 * Tests then add master rows with InserirCadastros, build checkout sales with Venda and count rows
 * with Contar. Registro changes the instance returned by GetInstance in place, and the tests also
 * pass that same object to ProcessadorDePacotes and read numbering groups back from it.
 */
using System;
using System.Linq;
using ZalteVex.Definicoes.Servidor;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Integracao;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Tests.Persistencia;

namespace ZalteVex.Tests.Integracao
{
    /// <summary>
    /// The central stand-in database the test command starts (127.0.0.1, user ZALTEVEX), with the
    /// structure of every ERP and checkout table made by ValidarObjetoNoBanco and emptied.
    /// </summary>
    internal static class CentralDeTeste
    {
        internal const string Endereco = "127.0.0.1";

        internal static Registro Registro()
        {
            // The instance from GetInstance is changed and then returned, so every caller sees the
            // test database settings.
            var registro = global::ZalteVex.Definicoes.Servidor.Registro.GetInstance();
            registro.BancoDeDados = new global::ZalteVex.Definicoes.Servidor.BancoDeDados
            {
                DefinicaoSimples = false, Endereco = Endereco, Porta = "1521", NomeDoServico = "XE", TipoServico = "SERVICE_NAME",
                Usuario = "ZALTEVEX", Senha = "zaltevex", StringDeConexao = string.Empty
            };
            return registro;
        }

        internal static IPersistencia Preparar()
        {
            // Each call opens a new persistence, which the tests dispose of with using.
            var persistencia = PersistenciaOracle.NovaInstancia(Registro().BancoDeDados.ObterStringDeConexao());
            // One array feeds both the structure check and the DELETE loop, so every table that
            // gets created also gets emptied.
            var tabelas = Entidades.Winthor.PropagadorDeEntidade.ObterEntidades().Concat(Entidades.Caixa.PropagadorDeEntidade.ObterEntidades()).ToArray();
            persistencia.ValidarObjetoNoBanco(tabelas, new ObservadorDeTeste());
            foreach (var tabela in tabelas)
            {
                // The table name is the entity type's Name. Deleting all rows clears data left by
                // earlier tests, since the database is shared between them.
                persistencia.ExecutarScript("DELETE FROM " + tabela.Name);
            }
            // Seeds the next sale transaction number at 1000 and the next entry at 2000. This is
            // why imported sales get Numtransvenda 1000, then 1001.
            persistencia.Persistir(TipoPersistencia.Inserir, new PCCONSUM { Proxnumtransvenda = 1000, Proxnumtransent = 2000 });
            return persistencia;
        }

        /// <summary>
        /// Branch 1 (no NF-e, series 1, next invoice 500), client 10, RCA 7 (next order 300), plan 1, collection "D", square 1, region 1,
        /// supervisor 2 and product 100 (tax figure 1) with stock in branch 1.
        /// </summary>
        internal static void InserirCadastros(IPersistencia persistencia)
        {
            // Branch 1 does not use NF-e and its next invoice is 500.
            persistencia.Persistir(TipoPersistencia.Inserir, new PCFILIAL { Codigo = "1", Razaosocial = "FILIAL 1", Uf = "SP", Utilizanfe = "N", Serienfe = "1", Proxnumnota = 500 });
            persistencia.Persistir(TipoPersistencia.Inserir, new PCCLIENT { Codcli = 10, Cliente = "CLIENTE 10", Estent = "SP" });
            // Proxnumped 300 is where the store invoice test takes its order number from, and it
            // expects the value to rise to 301 afterwards.
            persistencia.Persistir(TipoPersistencia.Inserir, new PCUSUARI { Codusur = 7, Codfilial = "1", Proxnumped = 300 });
            persistencia.Persistir(TipoPersistencia.Inserir, new PCPLPAG { Codplpag = 1 });
            persistencia.Persistir(TipoPersistencia.Inserir, new PCCOB { Codcob = "D", Boleto = "N" });
            persistencia.Persistir(TipoPersistencia.Inserir, new PCPRACA { Codpraca = 1 });
            persistencia.Persistir(TipoPersistencia.Inserir, new PCREGIAO { Numregiao = 1 });
            persistencia.Persistir(TipoPersistencia.Inserir, new PCSUPERV { Codsupervisor = 2 });
            persistencia.Persistir(TipoPersistencia.Inserir, new PCPRODUT { Codprod = 100, Tipomerc = "L" });
            persistencia.Persistir(TipoPersistencia.Inserir, new PCTRIBUT { Codst = 1 });
            // Product 100 starts with 50 units of stock in branch 1.
            persistencia.Persistir(TipoPersistencia.Inserir, new PCEST { Codprod = 100, Codfilial = "1", Qtestger = 50 });
        }

        /// <summary>A checkout sale of product 100 with the master data above.</summary>
        internal static DefinicaoPedidoECF Venda(decimal numpedecf)
        {
            // The header totals of 20 match the single item below: 2 units at 10.
            var venda = new DefinicaoPedidoECF
            {
                Pedido = new PCPEDCECF
                {
                    Numpedecf = numpedecf, Numcaixa = 1, Codfunccx = 5, Numserieequip = "ECF1", Codfilial = "1", Data = DateTime.Today,
                    Codcli = 10, Codusur = 7, Codplpag = 1, Codcob = "D", Codpraca = 1, Numregiao = 1, Codsupervisor = 2,
                    Condvenda = 1, Vlatend = 20, Vltotal = 20
                }
            };
            // The item repeats the header's Numpedecf so that both rows belong to the same order.
            venda.Itens.Add(new PCPEDIECF { Numpedecf = numpedecf, Numseq = 1, Codprod = 100, Codfilial = "1", Codst = 1, Ptabela = 10, Pvenda = 10, Qt = 2, St = 0 });
            return venda;
        }

        internal static decimal Contar<T>(IPersistencia persistencia) where T : Entidades.IEntidade, new()
        {
            // Loads the whole table through a blank entity and counts the rows, so it works for
            // any entity type with a parameterless constructor.
            return persistencia.CarregarLista(new T()).Count;
        }
    }
}
