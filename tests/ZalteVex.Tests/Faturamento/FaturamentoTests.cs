/*
 * Tests drive the billing service through the shared FaturamentoEmExecucao fixture. Each test
 * prepares the central database with PrepararCentral and activates billing with or without the
 * queue. It then feeds work in through the command pipe, the sync server, the receive folder, the
 * RabbitMQ queues or the remote processor, and polls with Aguardar until the expected status, rows
 * or files appear. The runtime, the registry settings and the sync server are shared by every
 * test, so tests that change TipoDeProcessamento, BancoDeDados or the installation folder put them
 * back, and queue tests switch the queue off in finally. FechamentoPorUltimo orders the
 * close-command test last because it ends that shared runtime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using RabbitMQ.Client;
using RabbitMQ.Client.Exceptions;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;
using ZalteVex.Definicoes.Servidor;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Faturamento;
using ZalteVex.SincronizacaoRemota.Dominio;
using ZalteVex.Integracao;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.SincronizacaoRemota;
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
    [TestCaseOrderer("ZalteVex.Tests.Faturamento.FechamentoPorUltimo", "ZalteVex.Tests")]
    public class FaturamentoTests : IClassFixture<FaturamentoEmExecucao>
    {
        /// <summary>
        /// Refusal text for card "999", which is never registered. Tests look for it in rejection
        /// logs, in PCLOGFATVAREJO details and in remote inconsistencies, so it must match the
        /// importer's message word for word.
        /// </summary>
        private const string CartaoDesconhecido = "Não foi encontrado o cadastro do cartão de gift card com o número 999";
        private readonly FaturamentoEmExecucao _faturamento;

        public FaturamentoTests(FaturamentoEmExecucao faturamento)
        {
            _faturamento = faturamento;
        }

        /// <summary>
        /// One export schema for checkout 1 holding a single gift card sale with the given number
        /// and card. Card "123" imports once the test registers it in PCCADGIFTCARD, and "999" is
        /// refused. Each test uses its own numpedecf (1, 2, 3, …) so the resulting rows can be told
        /// apart.
        /// </summary>
        private static EsquemaExportacao GiftCard(decimal numpedecf, string cartao)
        {
            var definicao = new DefinicaoGiftCard();
            definicao.GiftCard.Add(new PCVENDAGIFTCARDECF { Numpedecf = numpedecf, Numcaixa = 1, Codfunccx = 5, Numserieequip = "ECF1", Data = DateTime.Today, Numgiftcard = cartao });
            var esquema = new EsquemaExportacao { Numcaixa = 1 };
            esquema.GiftCards.Add(definicao);
            return esquema;
        }

        /// <summary>
        /// True when neither the receive folder nor the processing folder still holds a zip, so
        /// every dropped package has been picked up. Callers combine it with a second condition
        /// because empty folders alone do not show that the result was written.
        /// </summary>
        private bool PastasVazias()
        {
            return Directory.GetFiles(_faturamento.Recebimento, "*.zip").Length == 0 && Directory.GetFiles(_faturamento.Registro.DiretorioProcessar, "*.zip").Length == 0;
        }

        [Fact]
        public void Pipe_1030DesativaE1029Ativa_EO2081RespondeOStatus()
        {
            using (_faturamento.PrepararCentral())
            {
                // STATUS answers "1" while billing is active and "0" while it is deactivated; the
                // retries below rely on that change.
                _faturamento.Ativar(fila: false);
                Assert.Equal("1", PedirAoServidorDeSincronizacao("STATUS"));

                // On Mono a line that reaches the pipe while the server still handles the previous
                // one is dropped with its listening socket, so each command is sent until it takes.
                Aguardar(() => { EnviarComando("1030"); return PedirAoServidorDeSincronizacao("STATUS") == "0"; }, 30);
                Aguardar(() => { EnviarComando("1029"); return PedirAoServidorDeSincronizacao("STATUS") == "1"; }, 30);
            }
        }

        [Fact]
        public void Pipe_1031FechaOFaturamento()
        {
            using (_faturamento.PrepararCentral())
            {
                // Billing already stopped, as the close leaves it.
                ServiceRuntime.getInstance().DesativarFaturamento();

                // Sent until it takes; the close ends with the sync server's flag, after the pipe.
                Aguardar(() =>
                {
                    try
                    {
                        // No further 1031 is sent once the flag is set, and a send that times out
                        // counts as not yet taken, so the next pass simply tries again.
                        if (!ServidorSincroRemota.Fechar)
                            EnviarComando("1031");
                    }
                    catch (TimeoutException)
                    {
                    }
                    return ServidorSincroRemota.Fechar;
                }, 30);
            }
        }

        [Fact]
        public void Bandeja_VersaoDeMenorZeroAbaixoDaExigidaRecusaAAtivacao()
        {
            var instalacao = _faturamento.Registro.DiretorioDeInstalacao;
            // Saved before any Windows Forms work so it can be restored in finally. Later tests
            // then do not run on whatever context the timer or the message boxes leave installed.
            var contexto = SynchronizationContext.Current;
            using (var central = _faturamento.PrepararCentral())
            using (var leitor = new System.Windows.Forms.Timer { Interval = 100 })
            {
                central.ExecutarScript("UPDATE PCVERSAOBD SET VERSAO = '29.00.150.00'");
                // Points the installation folder at the receive folder so the check reads the
                // Dependencias.xml written next. The original value is put back in finally.
                _faturamento.Registro.DiretorioDeInstalacao = _faturamento.Recebimento;
                File.WriteAllText(_faturamento.Recebimento + "Dependencias.xml",
                    "<DadosDependecias><Dependecias><Dependecia><NomeRotina>PCSIS300</NomeRotina><Opcao>13</Opcao><Descricao>FERRAMENTAS</Descricao>" +
                    "<Versoes><Versao>29.06.08.04</Versao></Versoes></Dependecia></Dependecias></DadosDependecias>");
                var mensagens = new List<string>();
                // Every 100 ms on the message loop, each open message box is found by its form
                // type name. Its text is read through the private msgbox_text field and the box is
                // closed, so the modal dialog cannot block the check.
                leitor.Tick += (s, e) =>
                {
                    foreach (var janela in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                    {
                        mensagens.Add((string)janela.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(janela));
                        janela.Close();
                    }
                };
                leitor.Start();
                try
                {
                    // The tray's check, without its window.
                    var bandeja = FormatterServices.GetUninitializedObject(typeof(ControleDoFaturamento));
                    var valida = (bool)typeof(ControleDoFaturamento).GetMethod("ValidarDependencias", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bandeja, null);

                    Assert.False(valida);
                    // Single requires exactly one message box, and that box must name the required
                    // version.
                    Assert.Contains("29.06.08.04", mensagens.Single());
                }
                finally
                {
                    _faturamento.Registro.DiretorioDeInstalacao = instalacao;
                    SynchronizationContext.SetSynchronizationContext(contexto);
                }
            }
        }

        [Fact]
        public void Arquivo_PacoteImportadoSaiDaPastaEInconsistenteVaiParaRejeitadosComOMotivo()
        {
            using (var central = _faturamento.PrepararCentral())
            {
                // Registers card 123 so the first package imports and only the second is refused.
                central.Persistir(TipoPersistencia.Inserir, new PCCADGIFTCARD { Numgiftcard = "123" });
                // In Thread mode the packages are imported inside the service's own process and
                // thread.
                _faturamento.Registro.Faturamento.TipoDeProcessamento = TipoDeProcessamento.Thread;
                _faturamento.Ativar(fila: false);

                _faturamento.DeixarPacote("giftcard_1.zip", GiftCard(1, "123"));
                _faturamento.DeixarPacote("giftcard_2.zip", GiftCard(2, "999"));
                // Waits until both zips have left the folders and the refusal log of package 2 has
                // been written.
                Aguardar(() => PastasVazias() && File.Exists(_faturamento.Rejeitados + "giftcard_2.log"));

                Assert.Equal("123", central.CarregarLista(new PCVENDAGIFTCARDECF()).Single().Numgiftcard);
                // The rejection folder is shared with other tests, so only names of these two
                // packages are compared. Package 2 must leave its zip and log there, and package 1
                // nothing.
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

                // Each package is dropped only after the mode it should be imported in has been
                // set.
                _faturamento.Registro.Faturamento.TipoDeProcessamento = TipoDeProcessamento.AppDomain;
                _faturamento.DeixarPacote("giftcard_3.zip", GiftCard(3, "123"));
                // Waiting for the row before switching modes keeps package 3 in AppDomain mode.
                Aguardar(() => PastasVazias() && CentralDeTeste.Contar<PCVENDAGIFTCARDECF>(central) == 1);

                _faturamento.Registro.Faturamento.TipoDeProcessamento = TipoDeProcessamento.Aplicacao;
                _faturamento.DeixarPacote("giftcard_4.zip", GiftCard(4, "999"));
                Aguardar(() => PastasVazias() && File.Exists(_faturamento.Rejeitados + "giftcard_4.log"));

                // Only package 3 became a row; package 4 was refused in the child run and its
                // reason came back into the rejection log.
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
                    // Messages go to the local broker as JSON of the export schema, one queue per
                    // package kind.
                    using (var conexao = Fabrica().CreateConnection())
                    {
                        Publicar(conexao, "giftcard", GiftCard(5, "123"));
                        Publicar(conexao, "giftcard", GiftCard(6, "999"));
                        // No branch, client, plan or product is registered: the validators refuse it.
                        Publicar(conexao, "vendas", new EsquemaExportacao { Numcaixa = 1, PedidoExportado = true, Pedido = CentralDeTeste.Venda(80) });
                    }
                    // Expected result: one gift card row (package 5), plus two log rows, one for
                    // card 999 and one for sale 80.
                    Aguardar(() => CentralDeTeste.Contar<PCVENDAGIFTCARDECF>(central) == 1 && CentralDeTeste.Contar<PCLOGFATVAREJO>(central) == 2);

                    var log = central.CarregarLista(new PCLOGFATVAREJO()).Single(l => l.Tipo == "vendas");
                    // The sale's log row carries sale number 80 and checkout 1 from the refused
                    // package.
                    Assert.Equal(new object[] { 80m, 1m }, new object[] { log.Numpedecf, log.Numcaixa });
                    Assert.Contains("não existe no sistema", log.Detalhes);
                    // A gift card package carries no sale, so its row has no sale number.
                    log = central.CarregarLista(new PCLOGFATVAREJO()).Single(l => l.Tipo == "giftcard");
                    Assert.Equal(new object[] { null, 1m }, new object[] { log.Numpedecf, log.Numcaixa });
                    Assert.Contains(CartaoDesconhecido, log.Detalhes);
                    // The refused sale leaves no row in PCPEDCECF.
                    Assert.Equal(0, CentralDeTeste.Contar<PCPEDCECF>(central));
                }
                finally
                {
                    // Runs even when an assertion fails, so later tests find billing without the
                    // queue.
                    _faturamento.Ativar(fila: false);
                }
            }
        }

        [Fact]
        public void ForaDoProcesso_MesmoProcessoImportaUmPacoteDepoisDoOutro()
        {
            using (var central = _faturamento.PrepararCentral())
            {
                central.Persistir(TipoPersistencia.Inserir, new PCCADGIFTCARD { Numgiftcard = "123" });
                // Registers each schema with the remote processor and keeps the keys it returns.
                // The packages are then imported one after the other in this process by key, the
                // same call a child run makes.
                var chaves = new[] { GiftCard(11, "123"), GiftCard(12, "999") }
                    .Select(esquema => ProcessadorRemoto.Instancia.IncluirPacoteParaProcessamentoRemoto(new PacoteDeTeste(esquema))).ToArray();
                try
                {
                    foreach (var chave in chaves)
                        ProcessadorDePacotes.ProcessarPorIdentificadorRemoto(chave);

                    Assert.Equal(11m, central.CarregarLista(new PCVENDAGIFTCARDECF()).Single().Numpedecf);
                    // The refusal of the second package is stored under its own key, apart from
                    // the first package's success.
                    Assert.Contains(CartaoDesconhecido, ProcessadorRemoto.Instancia.ObterInconsistencias(chaves[1]).ToString());
                }
                finally
                {
                    // The packages are removed even if an assertion fails, so the processor's
                    // single instance does not keep them for other tests.
                    foreach (var chave in chaves)
                        ProcessadorRemoto.Instancia.RemoverPacoteProcessado(chave);
                }
            }
        }

        /// <summary>
        /// A package that hands back a schema built in memory instead of reading a file. The base
        /// constructor gets null, because schema and identification both come from the overrides.
        /// </summary>
        private class PacoteDeTeste : PacoteParaProcessamento
        {
            private readonly EsquemaExportacao _esquema;

            public PacoteDeTeste(EsquemaExportacao esquema) : base(null)
            {
                _esquema = esquema;
            }

            protected override EsquemaExportacao ObterEsquema()
            {
                return _esquema;
            }

            protected override string ObterIdentificacao()
            {
                return "teste";
            }
        }

        [Fact]
        public void Fila_MensagemQueFalhaVoltaParaAFila()
        {
            using (var central = _faturamento.PrepararCentral())
            {
                _faturamento.Ativar(fila: true);
                try
                {
                    // Without its sequence the log row of the refused gift card cannot be written.
                    central.ExecutarScript("DROP SEQUENCE DFSEQ_PCLOGFATVAREJO");
                    try
                    {
                        using (var conexao = Fabrica().CreateConnection())
                        using (var canal = conexao.CreateModel())
                        {
                            Publicar(conexao, "giftcard", GiftCard(13, "999"));
                            // MessageCount counts only messages ready for delivery, so 0 means the
                            // billing's consumer has taken the message, not that it finished it.
                            Aguardar(() => canal.MessageCount("giftcard") == 0, 30);
                        }
                        // Gives the consumer time to try the message and fail while the sequence
                        // is missing.
                        Thread.Sleep(3000);
                    }
                    finally
                    {
                        // Recreated in finally so the database stays usable even if publishing
                        // threw.
                        central.ExecutarScript("CREATE SEQUENCE IF NOT EXISTS DFSEQ_PCLOGFATVAREJO START WITH 1 INCREMENT BY 1");
                    }

                    // The only log row appears after the sequence is back, which shows the failed
                    // message was delivered again and processed.
                    Aguardar(() => CentralDeTeste.Contar<PCLOGFATVAREJO>(central) == 1, 30);
                    var detalhes = central.CarregarLista(new PCLOGFATVAREJO()).Single().Detalhes;
                    // The details double as the assertion message, so a failure shows what was
                    // written.
                    Assert.True(detalhes.Contains(CartaoDesconhecido), detalhes);
                }
                finally
                {
                    _faturamento.Ativar(fila: false);
                }
            }
        }

        [Fact]
        public void Fila_MensagemIlegivelSaiDaFilaDepoisDeUmaFalhaEAValidaEFaturada()
        {
            // Where ProcessadorDeFila writes the line of a message that fails.
            var log = Path.GetDirectoryName(typeof(ProcessadorDeFila).Assembly.Location) + @"\log_instrumentado.txt";
            // Length before the test, so only lines appended while this test runs are counted.
            var tamanhoAntes = File.Exists(log) ? File.ReadAllText(log).Length : 0;
            using (var central = _faturamento.PrepararCentral())
            {
                central.Persistir(TipoPersistencia.Inserir, new PCCADGIFTCARD { Numgiftcard = "123" });
                _faturamento.Ativar(fila: true);
                using (var conexao = Fabrica().CreateConnection())
                using (var canal = conexao.CreateModel())
                {
                    try
                    {
                        Publicar(conexao, "giftcard", GiftCard(15, "123"));
                        // Raw text that is not valid JSON, published without properties straight
                        // to the queue.
                        canal.BasicPublish("", "giftcard", null, Encoding.UTF8.GetBytes("{oops"));
                        // Waits until the valid package is imported and the log has grown with the
                        // bad message's failure.
                        Aguardar(() => CentralDeTeste.Contar<PCVENDAGIFTCARDECF>(central) == 1 && File.Exists(log) && File.ReadAllText(log).Length > tamanhoAntes, 30);
                    }
                    finally
                    {
                        // Deactivating closes the billing's channel, which puts back whatever it did not acknowledge.
                        _faturamento.Ativar(fila: false);
                    }

                    // Zero after deactivation means the unreadable message was not put back on the
                    // queue; it left after its failure.
                    Assert.Equal(0u, canal.MessageCount("giftcard"));
                }
                // Splitting on the phrase gives one more piece than it has occurrences. For
                // example, text with the phrase once splits into 2 pieces, so the count is 1.
                var falhas = File.ReadAllText(log).Substring(tamanhoAntes).Split(new[] { "Falha ao importar venda" }, StringSplitOptions.None).Length - 1;
                // Exactly one failure: the bad message was tried once, not delivered again and
                // again.
                Assert.Equal(1, falhas);
                Assert.Equal(15m, central.CarregarLista(new PCVENDAGIFTCARDECF()).Single().Numpedecf);
            }
        }

        [Fact]
        public void Fila_DesativarEsperaOOrcamentoEmAndamento()
        {
            using (var central = _faturamento.PrepararCentral())
            using (var bloqueio = PersistenciaOracle.NovaInstancia(_faturamento.Registro.BancoDeDados.ObterStringDeConexao()))
            {
                central.Persistir(TipoPersistencia.Inserir, new PCCADGIFTCARD { Numgiftcard = "123" });
                _faturamento.Ativar(fila: true);
                Task desativacao;
                // The sale number's counter row is held, so the import waits on it.
                bloqueio.IniciarTransacao();
                // The no-op update holds the PCCONSUM row lock until the transaction ends. An
                // import needing the next sale number waits on it.
                bloqueio.ExecutarScript("UPDATE PCCONSUM SET PROXNUMTRANSVENDA = PROXNUMTRANSVENDA");
                try
                {
                    using (var conexao = Fabrica().CreateConnection())
                    using (var canal = conexao.CreateModel())
                    {
                        // A gift card package on the orcamentos queue, so the import runs in the
                        // budget consumer.
                        Publicar(conexao, "orcamentos", GiftCard(14, "123"));
                        Aguardar(() => canal.MessageCount("orcamentos") == 0, 30);
                    }
                    // Lets the taken import reach the locked row before deactivation starts.
                    Thread.Sleep(1000);
                    // Runs in a task so the test can observe it blocking instead of blocking
                    // itself.
                    desativacao = Task.Run(() => ServiceRuntime.getInstance().DesativarFaturamento());

                    // Deactivation must still be waiting 2 seconds later, held by the stuck
                    // import.
                    Assert.False(desativacao.Wait(2000));
                }
                finally
                {
                    // Ending the transaction releases the lock, letting the import finish.
                    bloqueio.FinalizarTransacao();
                }
                // Once the import completes, deactivation returns, and the sale imported before it
                // did is in the table.
                Assert.True(desativacao.Wait(30000));
                Assert.Equal(14m, central.CarregarLista(new PCVENDAGIFTCARDECF()).Single().Numpedecf);
            }
        }

        private static ConnectionFactory Fabrica()
        {
            // The local broker's default guest account on the standard AMQP port.
            return new ConnectionFactory { HostName = "127.0.0.1", UserName = "guest", Password = "guest", Port = 5672 };
        }

        /// <summary>Publishes once the billing has declared the queue.</summary>
        private static void Publicar(IConnection conexao, string fila, EsquemaExportacao esquema)
        {
            // QueueDeclarePassive throws OperationInterruptedException while billing has not yet
            // declared the queue, and that closes the channel. A new channel is therefore opened
            // on each attempt, and false makes Aguardar retry.
            Aguardar(() =>
            {
                using (var canal = conexao.CreateModel())
                {
                    try
                    {
                        canal.QueueDeclarePassive(fila);
                        var propriedades = canal.CreateBasicProperties();
                        // Persistent delivery, so the message survives a broker restart.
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
                // Central and checkout each get sale 10; only the checkout has sale 11.
                LojaDeTeste.PrepararCentral();
                caixa.ExecutarScript("DELETE FROM PCPEDCECF");
                central.Persistir(TipoPersistencia.Inserir, VendaDoCaixa(10));
                caixa.Persistir(TipoPersistencia.Inserir, VendaDoCaixa(10));
                caixa.Persistir(TipoPersistencia.Inserir, VendaDoCaixa(11));
                var comando = new Comando { Acao = TipoComando.Sincronizar, Data = DateTime.Today, iListaCaixasSincronizar = new List<int> { 1 } };

                // Line breaks are removed so the serialized command reaches the server as a single
                // line.
                var resposta = PedirAoServidorDeSincronizacao(Serializador.Serializar(comando).Replace("\r", "").Replace("\n", ""));

                var status = Serializador.Deserializar<List<StatusCaixa>>(resposta).Single();
                // Expected: checkout 1, branch 1, 1 sale at the central, 2 at the checkout, 50
                // percent received (1 of 2), and an empty error.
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
                // Runs in a task so a hang fails the test after 60 seconds instead of stopping the
                // run.
                var resposta = System.Threading.Tasks.Task.Run(() => PedirAoServidorDeSincronizacao(Serializador.Serializar(comando).Replace("\r", "").Replace("\n", "")));

                Assert.True(resposta.Wait(60000));
                // An empty string is the reply read when the server closes the connection without
                // answering.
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
            // Captures trace output so the second server's reason for stopping can be read.
            var trace = new System.IO.StringWriter();
            var ouvinte = new System.Diagnostics.TextWriterTraceListener(trace);
            System.Diagnostics.Trace.Listeners.Add(ouvinte);
            try
            {
                // Started on its own thread; with port 2081 held by the running server, it must
                // end within 10 seconds.
                var servidor = new System.Threading.Thread(ZalteVex.SincronizacaoRemota.ServidorSincroRemota.IniciarServSincroRemota);
                servidor.Start();
                Assert.True(servidor.Join(10000));
                ouvinte.Flush();
                Assert.Contains("2081", trace.ToString());
            }
            finally
            {
                // The listener is removed even on failure, so later tests do not write into this
                // writer.
                System.Diagnostics.Trace.Listeners.Remove(ouvinte);
            }
        }

        private static PCPEDCECF VendaDoCaixa(decimal numero)
        {
            // A finished sale (Posicao "F") on checkout 1 of branch 1, already marked exported
            // ("S"). Synchronization sets Exportado back to "N" on the sale the central lacks.
            return new PCPEDCECF { Numpedecf = numero, Codfunccx = 5, Numcaixa = 1, Numserieequip = "ECF1", Codfilial = "1", Data = DateTime.Today, Posicao = "F", Exportado = "S", Dtexportacao = DateTime.Today };
        }
    }

    /// <summary>The close by command ends the runtime the class shares, so it runs last.</summary>
    public class FechamentoPorUltimo : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            // OrderBy on a bool sorts false before true, so only the 1031 test moves to the end;
            // OrderBy is stable, so the others keep their order.
            return testCases.OrderBy(t => t.TestMethod.Method.Name == nameof(FaturamentoTests.Pipe_1031FechaOFaturamento));
        }
    }
}
