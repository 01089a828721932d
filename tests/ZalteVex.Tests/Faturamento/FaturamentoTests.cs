using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using RabbitMQ.Client;
using RabbitMQ.Client.Exceptions;
using Xunit;
using ZalteVex.Definicoes.Servidor;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.FaturamentoRemoto.Dominio;
using ZalteVex.Integracao;
using ZalteVex.Persistencia;
using ZalteVex.Tests.Integracao;
using ZalteVex.Tests.Persistencia;
using ZalteVex.Tests.ServidorCarga;
using ZalteVex.Utilidades;
using static ZalteVex.Tests.Faturamento.FaturamentoEmExecucao;

namespace ZalteVex.Tests.Faturamento
{
    /// <summary>
    /// The billing program's jobs through its service runtime: command pipe, sync server on 2081,
    /// packages from the receive folder (in the thread, in another AppDomain, in a child run) and
    /// from the RabbitMQ queues.
    /// </summary>
    public class FaturamentoTests : IClassFixture<FaturamentoEmExecucao>
    {
        private const string CartaoDesconhecido = "Não foi encontrado o cadastro do cartão de gift card com o número 999";
        private readonly FaturamentoEmExecucao _faturamento;

        public FaturamentoTests(FaturamentoEmExecucao faturamento)
        {
            _faturamento = faturamento;
        }

        private static EsquemaExportacao GiftCard(decimal numpedecf, string cartao)
        {
            var definicao = new DefinicaoGiftCard();
            definicao.GiftCard.Add(new PCVENDAGIFTCARDECF { Numpedecf = numpedecf, Numcaixa = 1, Codfunccx = 5, Numserieequip = "ECF1", Data = DateTime.Today, Numgiftcard = cartao });
            var esquema = new EsquemaExportacao { Numcaixa = 1 };
            esquema.GiftCards.Add(definicao);
            return esquema;
        }

        private bool PastasVazias()
        {
            return Directory.GetFiles(_faturamento.Recebimento, "*.zip").Length == 0 && Directory.GetFiles(_faturamento.Registro.DiretorioProcessar, "*.zip").Length == 0;
        }

        [Fact]
        public void Pipe_1030DesativaE1029Ativa_EO2081RespondeOStatus()
        {
            using (_faturamento.PrepararCentral())
            {
                _faturamento.Ativar(fila: false);
                Assert.Equal("1", PedirAoServidorDeSincronizacao("STATUS"));

                // On Mono a line that reaches the pipe while the server still handles the previous
                // one is dropped with its listening socket, so each command is sent until it takes.
                Aguardar(() => { EnviarComando("1030"); return PedirAoServidorDeSincronizacao("STATUS") == "0"; }, 30);
                Aguardar(() => { EnviarComando("1029"); return PedirAoServidorDeSincronizacao("STATUS") == "1"; }, 30);
            }
        }

        [Fact]
        public void Arquivo_PacoteImportadoSaiDaPastaEInconsistenteVaiParaRejeitadosComOMotivo()
        {
            using (var central = _faturamento.PrepararCentral())
            {
                central.Persistir(TipoPersistencia.Inserir, new PCCADGIFTCARD { Numgiftcard = "123" });
                _faturamento.Registro.Faturamento.TipoDeProcessamento = TipoDeProcessamento.Thread;
                _faturamento.Ativar(fila: false);

                _faturamento.DeixarPacote("giftcard_1.zip", GiftCard(1, "123"));
                _faturamento.DeixarPacote("giftcard_2.zip", GiftCard(2, "999"));
                Aguardar(() => PastasVazias() && File.Exists(_faturamento.Rejeitados + "giftcard_2.log"));

                Assert.Equal("123", central.CarregarLista(new PCVENDAGIFTCARDECF()).Single().Numgiftcard);
                Assert.Equal(new[] { "giftcard_2.log", "giftcard_2.zip" }, Directory.GetFiles(_faturamento.Rejeitados).Select(Path.GetFileName).Where(n => n.StartsWith("giftcard_1") || n.StartsWith("giftcard_2")).OrderBy(n => n));
                Assert.Contains(CartaoDesconhecido, File.ReadAllText(_faturamento.Rejeitados + "giftcard_2.log"));
            }
        }

        [Fact]
        public void ForaDoProcesso_AppDomainImportaEAplicacaoDevolveAsInconsistencias()
        {
            using (var central = _faturamento.PrepararCentral())
            {
                central.Persistir(TipoPersistencia.Inserir, new PCCADGIFTCARD { Numgiftcard = "123" });
                _faturamento.Ativar(fila: false);

                _faturamento.Registro.Faturamento.TipoDeProcessamento = TipoDeProcessamento.AppDomain;
                _faturamento.DeixarPacote("giftcard_3.zip", GiftCard(3, "123"));
                Aguardar(() => PastasVazias() && CentralDeTeste.Contar<PCVENDAGIFTCARDECF>(central) == 1);

                _faturamento.Registro.Faturamento.TipoDeProcessamento = TipoDeProcessamento.Aplicacao;
                _faturamento.DeixarPacote("giftcard_4.zip", GiftCard(4, "999"));
                Aguardar(() => PastasVazias() && File.Exists(_faturamento.Rejeitados + "giftcard_4.log"));

                Assert.Equal(3m, central.CarregarLista(new PCVENDAGIFTCARDECF()).Single().Numpedecf);
                Assert.Contains(CartaoDesconhecido, File.ReadAllText(_faturamento.Rejeitados + "giftcard_4.log"));
            }
        }

        [Fact]
        public void Fila_GiftCardImportadoEGiftCardEVendaInconsistentesDeixamPCLOGFATVAREJO()
        {
            using (var central = _faturamento.PrepararCentral())
            {
                central.Persistir(TipoPersistencia.Inserir, new PCCADGIFTCARD { Numgiftcard = "123" });
                _faturamento.Ativar(fila: true);
                try
                {
                    var fabrica = new ConnectionFactory { HostName = "127.0.0.1", UserName = "guest", Password = "guest", Port = 5672 };
                    using (var conexao = fabrica.CreateConnection())
                    {
                        Publicar(conexao, "giftcard", GiftCard(5, "123"));
                        Publicar(conexao, "giftcard", GiftCard(6, "999"));
                        // No branch, client, plan or product is registered: the validators refuse it.
                        Publicar(conexao, "vendas", new EsquemaExportacao { Numcaixa = 1, PedidoExportado = true, Pedido = CentralDeTeste.Venda(80) });
                    }
                    Aguardar(() => CentralDeTeste.Contar<PCVENDAGIFTCARDECF>(central) == 1 && CentralDeTeste.Contar<PCLOGFATVAREJO>(central) == 2);

                    var log = central.CarregarLista(new PCLOGFATVAREJO()).Single(l => l.Tipo == "vendas");
                    Assert.Equal(new object[] { 80m, 1m }, new object[] { log.Numpedecf, log.Numcaixa });
                    Assert.Contains("não existe no sistema", log.Detalhes);
                    // A gift card package carries no sale, so its row has no sale number.
                    log = central.CarregarLista(new PCLOGFATVAREJO()).Single(l => l.Tipo == "giftcard");
                    Assert.Equal(new object[] { null, 1m }, new object[] { log.Numpedecf, log.Numcaixa });
                    Assert.Contains(CartaoDesconhecido, log.Detalhes);
                    Assert.Equal(0, CentralDeTeste.Contar<PCPEDCECF>(central));
                }
                finally
                {
                    _faturamento.Ativar(fila: false);
                }
            }
        }

        /// <summary>Publishes once the billing has declared the queue.</summary>
        private static void Publicar(IConnection conexao, string fila, EsquemaExportacao esquema)
        {
            Aguardar(() =>
            {
                using (var canal = conexao.CreateModel())
                {
                    try
                    {
                        canal.QueueDeclarePassive(fila);
                        var propriedades = canal.CreateBasicProperties();
                        propriedades.Persistent = true;
                        canal.BasicPublish("", fila, propriedades, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(esquema)));
                        return true;
                    }
                    catch (OperationInterruptedException)
                    {
                        return false;
                    }
                }
            }, 30);
        }

        [Fact]
        public void Sincronizacao2081_ComandoSincronizaOCaixaEDevolveSeuStatus()
        {
            using (var central = _faturamento.PrepararCentral())
            using (var caixa = LojaDeTeste.PrepararCaixa(LojaDeTeste.CaixaUm))
            {
                LojaDeTeste.PrepararCentral();
                caixa.ExecutarScript("DELETE FROM PCPEDCECF");
                central.Persistir(TipoPersistencia.Inserir, VendaDoCaixa(10));
                caixa.Persistir(TipoPersistencia.Inserir, VendaDoCaixa(10));
                caixa.Persistir(TipoPersistencia.Inserir, VendaDoCaixa(11));
                var comando = new Comando { Acao = TipoComando.Sincronizar, Data = DateTime.Today, iListaCaixasSincronizar = new List<int> { 1 } };

                var resposta = PedirAoServidorDeSincronizacao(Serializador.Serializar(comando).Replace("\r", "").Replace("\n", ""));

                var status = Serializador.Deserializar<List<StatusCaixa>>(resposta).Single();
                Assert.Equal("1:1:1/2:50:", status.NumCaixa + ":" + status.CodFilial + ":" + status.Local + "/" + status.Remoto + ":" + status.PercentualRecebido + ":" + status.Erro);
                // The sale the central lacks is marked on the checkout to be exported again.
                Assert.Equal("N", caixa.CarregarLista(new PCPEDCECF()).Single(v => v.Numpedecf == 11).Exportado);
            }
        }

        /// <summary>
        /// With the central database out of reach the connection is closed without an answer,
        /// not answered with an empty list of checkouts.
        /// </summary>
        [Fact]
        public void Sincronizacao2081_SemBancoFechaAConexaoSemResposta()
        {
            var banco = _faturamento.Registro.BancoDeDados;
            _faturamento.Registro.BancoDeDados = new ZalteVex.Definicoes.Servidor.BancoDeDados
            {
                DefinicaoSimples = false, Endereco = "127.0.0.9", Porta = banco.Porta, NomeDoServico = banco.NomeDoServico, TipoServico = banco.TipoServico,
                Usuario = banco.Usuario, Senha = banco.Senha, StringDeConexao = string.Empty
            };
            try
            {
                var comando = new Comando { Acao = TipoComando.Sincronizar, Data = DateTime.Today };
                var resposta = System.Threading.Tasks.Task.Run(() => PedirAoServidorDeSincronizacao(Serializador.Serializar(comando).Replace("\r", "").Replace("\n", "")));

                Assert.True(resposta.Wait(60000));
                Assert.Equal(string.Empty, resposta.Result);
            }
            finally
            {
                _faturamento.Registro.BancoDeDados = banco;
            }
        }

        /// <summary>A second server on 2081, which the running one holds, says why it stopped.</summary>
        [Fact]
        public void Sincronizacao2081_PortaOcupadaVaiParaOTrace()
        {
            var trace = new System.IO.StringWriter();
            var ouvinte = new System.Diagnostics.TextWriterTraceListener(trace);
            System.Diagnostics.Trace.Listeners.Add(ouvinte);
            try
            {
                var servidor = new System.Threading.Thread(ZalteVex.SincronizacaoRemota.ServidorSincroRemota.IniciarServSincroRemota);
                servidor.Start();
                Assert.True(servidor.Join(10000));
                ouvinte.Flush();
                Assert.Contains("2081", trace.ToString());
            }
            finally
            {
                System.Diagnostics.Trace.Listeners.Remove(ouvinte);
            }
        }

        private static PCPEDCECF VendaDoCaixa(decimal numero)
        {
            return new PCPEDCECF { Numpedecf = numero, Codfunccx = 5, Numcaixa = 1, Numserieequip = "ECF1", Codfilial = "1", Data = DateTime.Today, Posicao = "F", Exportado = "S", Dtexportacao = DateTime.Today };
        }
    }
}
