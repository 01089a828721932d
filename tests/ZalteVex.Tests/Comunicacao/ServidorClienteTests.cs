/*
 * Runs the socket server and client against each other over loopback: text messages both ways on
 * IPv4 and IPv6, disconnection seen from each side, and whole-file transfer through
 * ProcessadorEnvioArquivo, including the failures that must end a waiting send or request with an
 * IOException. Each test takes a free port from Rede.PortaLivre, starts the server through
 * Rede.Iniciar and calls Finalizar in a finally block, so a failed assertion does not leave the
 * port listening for the next test. Results that handlers produce are polled with Rede.Aguardar
 * instead of being asserted at once, because the handlers fill them asynchronously.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZalteVex.Comunicacao;
using ZalteVex.Comunicacao.EnvioArquivo;

namespace ZalteVex.Tests.Comunicacao
{
    public class ServidorClienteTests
    {
        /// <summary>
        /// Runs once per address family. The "::1" case needs IPv6 loopback to be available on the
        /// machine.
        /// </summary>
        [Theory]
        [InlineData("127.0.0.1")]
        [InlineData("::1")]
        public void ServidorECliente_TrocamMensagensDeTexto(string endereco)
        {
            var porta = Rede.PortaLivre();
            // Concurrent queues are used because the handlers may run off the test thread while it
            // reads the queues.
            var noServidor = new ConcurrentQueue<string>();
            var noCliente = new ConcurrentQueue<string>();
            var servidor = new Servidor(endereco, porta);
            // The message handler is attached inside ClienteConectado, so each accepted connection
            // gets its own. It records the text and answers "RECEBIDO" on the same connection, and
            // that answer is what the client waits for.
            servidor.ClienteConectado += (s, e) => e.Cliente.MensagemRecebida += (c, m) =>
            {
                noServidor.Enqueue(m.StringRecebida);
                ((Cliente)c).Enviar("RECEBIDO");
            };
            Rede.Iniciar(servidor);
            try
            {
                // The TcpClient constructor connects before returning. The handler is attached
                // before Iniciar so that no reply arriving after reading starts can be missed.
                using (var cliente = new Cliente(new TcpClient(endereco, porta)))
                {
                    cliente.MensagemRecebida += (c, m) => noCliente.Enqueue(m.StringRecebida);
                    cliente.Iniciar();
                    cliente.Enviar("CONEXAORECEBIDA");

                    // The reply is awaited first, so the server has already handled the message
                    // when noServidor is compared. The exact-array comparison also shows that only
                    // one message arrived.
                    Assert.True(Rede.Aguardar(() => noCliente.Contains("RECEBIDO")));
                    Assert.Equal(new[] { "CONEXAORECEBIDA" }, noServidor.ToArray());
                    Assert.Single(servidor.Clientes);
                }
                // Disposing the client closes the connection. The server must then drop it from
                // Clientes, which happens on its side and so is polled.
                Assert.True(Rede.Aguardar(() => servidor.Clientes.Length == 0));
            }
            finally
            {
                servidor.Finalizar();
            }
        }

        /// <summary>
        /// The server disconnects the client on the first message it gets. The test checks that the
        /// client reports this through the context it was started under, on that thread, and that
        /// later sends fail.
        /// </summary>
        [Fact]
        public void Cliente_DesconectadoPeloServidor_AvisaNaThreadQueOIniciouENaoEnviaMais()
        {
            var porta = Rede.PortaLivre();
            var servidor = new Servidor("127.0.0.1", porta);
            servidor.ClienteConectado += (s, e) => e.Cliente.MensagemRecebida += (c, m) => ((Cliente)c).Desconectar();
            Rede.Iniciar(servidor);
            var contexto = new Rede.ContextoEmFila();
            // The client is started under this queued context, so its Desconectado event waits in
            // the queue until Executar runs it on the test thread.
            SynchronizationContext.SetSynchronizationContext(contexto);
            try
            {
                using (var cliente = new Cliente(new TcpClient("127.0.0.1", porta)))
                {
                    // Zero means not yet notified. A managed thread id is never zero.
                    var threadDoAviso = 0;
                    cliente.Desconectado += (c, e) => threadDoAviso = Thread.CurrentThread.ManagedThreadId;
                    cliente.Iniciar();
                    cliente.Enviar("ENCERRADO");

                    // Each poll first drains the queue on this thread, so the event can only run
                    // here. Without Executar the flag would stay zero and Aguardar would give up
                    // after 30 s.
                    Assert.True(Rede.Aguardar(() => { contexto.Executar(); return threadDoAviso != 0; }));
                    Assert.Equal(Thread.CurrentThread.ManagedThreadId, threadDoAviso);
                    // Once disconnected, a further send must throw IOException rather than be
                    // dropped.
                    Assert.Throws<IOException>(() => cliente.Enviar("RECEBIDO"));
                }
            }
            finally
            {
                servidor.Finalizar();
            }
        }

        /// <summary>
        /// The server's queued context is never drained while the connections are open, so
        /// ClienteConectado is not delivered for them. Neither disposing nor disconnecting such a
        /// client may block, and either one must remove it from Clientes.
        /// </summary>
        [Fact]
        public void Servidor_ClienteEncerradoAntesDeAvisadaAConexao_NaoFicaPreso()
        {
            var porta = Rede.PortaLivre();
            var contexto = new Rede.ContextoEmFila();
            var servidor = Rede.Iniciar(new Servidor("127.0.0.1", porta), contexto);
            try
            {
                using (new TcpClient("127.0.0.1", porta))
                {
                    Assert.True(Rede.Aguardar(() => servidor.Clientes.Length == 1));
                    // Dispose runs on a task with a 10 s limit, so a hang fails the assertion
                    // instead of freezing the test run.
                    Assert.True(Task.Run(() => servidor.Clientes[0].Dispose()).Wait(10000));
                }
                // Nor is one only disconnected left behind.
                Assert.True(Rede.Aguardar(() => servidor.Clientes.Length == 0));
                // This second connection is ended by Desconectar on the server side instead of
                // Dispose, and its entry must also be dropped within 10 s.
                using (new TcpClient("127.0.0.1", porta))
                {
                    Assert.True(Rede.Aguardar(() => servidor.Clientes.Length == 1));
                    servidor.Clientes[0].Desconectar();
                    Assert.True(Rede.Aguardar(() => servidor.Clientes.Length == 0, 10000));
                }
            }
            finally
            {
                // Runs the events queued for both connections before the server stops. The test
                // makes no assertion on them.
                contexto.Executar();
                servidor.Finalizar();
            }
        }

        /// <summary>
        /// pastaServidor is where the server-side processors store and serve files, pastaCliente
        /// receives the files the client requests, and pastaOrigem holds the files to send.
        /// </summary>
        [Fact]
        public void ProcessadorEnvioArquivo_EnviaESolicitaArquivosInteiros()
        {
            var porta = Rede.PortaLivre();
            var pastaServidor = Rede.NovaPasta();
            var pastaCliente = Rede.NovaPasta();
            var pastaOrigem = Rede.NovaPasta();
            var servidor = Rede.IniciarServidorDeArquivos(porta, pastaServidor);
            try
            {
                // Bigger than one 100 KB fragment, so the exchange runs over several packets.
                var conteudo = Enumerable.Range(0, 250 * 1024).Select(i => (byte)(i * 7)).ToArray();
                // Byte i is (i*7) mod 256. The server's remote file is the reverse, so its byte 0
                // is 249 where the original's is 0, and a mix-up between the two would show.
                File.WriteAllBytes(Path.Combine(pastaOrigem, "envio.bin"), conteudo);
                File.WriteAllBytes(Path.Combine(pastaServidor, "remoto.bin"), conteudo.Reverse().ToArray());

                // The client-side processor gets its folder here, because
                // IniciarServidorDeArquivos sets the folder only for server-side clients.
                using (var cliente = new ClienteProcessador<ProcessadorEnvioArquivo>(new TcpClient("127.0.0.1", porta)))
                {
                    cliente.Processador.DiretorioDeArquivos = pastaCliente;
                    cliente.Iniciar();

                    // The received file is compared right after this call, so EnviarArquivo must
                    // return only once the server holds the whole file. The call runs on a task
                    // with a 30 s limit, and Wait returns false on timeout.
                    Assert.True(Task.Run(() => cliente.Processador.EnviarArquivo(Path.Combine(pastaOrigem, "envio.bin"))).Wait(30000));
                    Assert.Equal(conteudo, File.ReadAllBytes(Path.Combine(pastaServidor, "envio.bin")));
                    // A second file on the same connection waits for its own end.
                    File.WriteAllBytes(Path.Combine(pastaOrigem, "segundo.bin"), conteudo.Take(1000).ToArray());
                    Assert.True(Task.Run(() => cliente.Processador.EnviarArquivo(Path.Combine(pastaOrigem, "segundo.bin"))).Wait(30000));
                    Assert.Equal(conteudo.Take(1000), File.ReadAllBytes(Path.Combine(pastaServidor, "segundo.bin")));

                    // An empty file, and a name with accents.
                    File.WriteAllBytes(Path.Combine(pastaOrigem, "vazio.bin"), new byte[0]);
                    // An empty file must still arrive as an empty file rather than be skipped.
                    Assert.True(Task.Run(() => cliente.Processador.EnviarArquivo(Path.Combine(pastaOrigem, "vazio.bin"))).Wait(30000));
                    Assert.Empty(File.ReadAllBytes(Path.Combine(pastaServidor, "vazio.bin")));
                    // A name with non-ASCII letters must arrive under the same name on the server.
                    File.WriteAllBytes(Path.Combine(pastaOrigem, "relação.bin"), conteudo.Take(1000).ToArray());
                    Assert.True(Task.Run(() => cliente.Processador.EnviarArquivo(Path.Combine(pastaOrigem, "relação.bin"))).Wait(30000));
                    Assert.Equal(conteudo.Take(1000), File.ReadAllBytes(Path.Combine(pastaServidor, "relação.bin")));

                    // This pulls remoto.bin from the server's folder into pastaCliente, the
                    // opposite direction from the sends above.
                    Assert.True(Task.Run(() => cliente.Processador.SolicitarArquivo("remoto.bin")).Wait(30000));
                    Assert.Equal(conteudo.Reverse().ToArray(), File.ReadAllBytes(Path.Combine(pastaCliente, "remoto.bin")));
                }
            }
            finally
            {
                servidor.Finalizar();
            }
        }

        /// <summary>
        /// The server here is a plain Servidor that disconnects on the first message, so the send
        /// never gets an answer. EnviarArquivo must then fail with IOException rather than wait out
        /// the 30 s.
        /// </summary>
        [Fact]
        public void ProcessadorEnvioArquivo_ConexaoEncerradaNoEnvio_EncerraAEsperaComErro()
        {
            var porta = Rede.PortaLivre();
            var pastaOrigem = Rede.NovaPasta();
            var servidor = new Servidor("127.0.0.1", porta);
            servidor.ClienteConectado += (s, e) => e.Cliente.MensagemRecebida += (c, m) => ((Cliente)c).Desconectar();
            Rede.Iniciar(servidor);
            try
            {
                File.WriteAllText(Path.Combine(pastaOrigem, "envio.bin"), "conteudo");
                using (var cliente = new ClienteProcessador<ProcessadorEnvioArquivo>(new TcpClient("127.0.0.1", porta)))
                {
                    cliente.Iniciar();
                    // Wait wraps the task's exception in AggregateException. If it timed out
                    // instead, it would return false without throwing, and Assert.Throws would
                    // fail.
                    var erro = Assert.Throws<System.AggregateException>(() => Task.Run(() => cliente.Processador.EnviarArquivo(Path.Combine(pastaOrigem, "envio.bin"))).Wait(30000));
                    Assert.IsType<IOException>(erro.InnerException);
                }
            }
            finally
            {
                servidor.Finalizar();
            }
        }

        [Fact]
        public void ProcessadorEnvioArquivo_FalhaDeUmLadoEncerraAEsperaDosDoisComErro()
        {
            var porta = Rede.PortaLivre();
            var pastaServidor = Rede.NovaPasta();
            var pastaOrigem = Rede.NovaPasta();
            var servidor = Rede.IniciarServidorDeArquivos(porta, pastaServidor);
            // A GUID name keeps the blocking paths below unique to this run.
            var nome = System.Guid.NewGuid().ToString("N");
            try
            {
                File.WriteAllText(Path.Combine(pastaOrigem, nome + ".tmp"), "conteudo");
                File.WriteAllText(Path.Combine(pastaOrigem, nome + ".dst"), "conteudo");
                // The receiver can create no temporary file, nor put the received one in its place.
                Directory.CreateDirectory(Path.GetTempPath() + nome + ".tmp");
                // A directory with the received file's name in the server folder stops the
                // finished file from being put in place.
                Directory.CreateDirectory(Path.Combine(pastaServidor, nome + ".dst"));

                using (var cliente = new ClienteProcessador<ProcessadorEnvioArquivo>(new TcpClient("127.0.0.1", porta)))
                {
                    cliente.Iniciar();
                    // falha runs an action with a 30 s limit and requires the failure inside the
                    // AggregateException to be exactly IOException.
                    System.Action<System.Action> falha = acao =>
                        Assert.IsType<IOException>(Assert.Throws<System.AggregateException>(() => Task.Run(acao).Wait(30000)).InnerException);

                    // The requested file does not exist in the server's folder.
                    falha(() => cliente.Processador.SolicitarArquivo("inexistente.bin"));
                    falha(() => cliente.Processador.EnviarArquivo(Path.Combine(pastaOrigem, nome + ".tmp")));
                    falha(() => cliente.Processador.EnviarArquivo(Path.Combine(pastaOrigem, nome + ".dst")));
                }
            }
            finally
            {
                // This directory lies outside the test folders and is removed here. The
                // non-recursive delete needs it to be empty.
                Directory.Delete(Path.GetTempPath() + nome + ".tmp");
                servidor.Finalizar();
            }
        }
    }
}
