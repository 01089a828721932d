using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;
using ZalteVex.Comunicacao;
using ZalteVex.Comunicacao.EnvioArquivo;

namespace ZalteVex.Tests.Comunicacao
{
    public class ServidorClienteTests
    {
        [Fact]
        public void ServidorECliente_TrocamMensagensDeTexto()
        {
            var porta = Rede.PortaLivre();
            var noServidor = new ConcurrentQueue<string>();
            var noCliente = new ConcurrentQueue<string>();
            var servidor = new Servidor("127.0.0.1", porta);
            servidor.ClienteConectado += (s, e) => e.Cliente.MensagemRecebida += (c, m) =>
            {
                noServidor.Enqueue(m.StringRecebida);
                ((Cliente)c).Enviar("RECEBIDO");
            };
            Rede.Iniciar(servidor);
            try
            {
                using (var cliente = new Cliente(new TcpClient("127.0.0.1", porta)))
                {
                    cliente.MensagemRecebida += (c, m) => noCliente.Enqueue(m.StringRecebida);
                    cliente.Iniciar();
                    cliente.Enviar("CONEXAORECEBIDA");

                    Assert.True(Rede.Aguardar(() => noCliente.Contains("RECEBIDO")));
                    Assert.Equal(new[] { "CONEXAORECEBIDA" }, noServidor.ToArray());
                    Assert.Single(servidor.Clientes);
                }
                Assert.True(Rede.Aguardar(() => servidor.Clientes.Length == 0));
            }
            finally
            {
                servidor.Finalizar();
            }
        }

        [Fact]
        public void ProcessadorEnvioArquivo_EnviaESolicitaArquivosInteiros()
        {
            var porta = Rede.PortaLivre();
            var pastaServidor = Rede.NovaPasta();
            var pastaCliente = Rede.NovaPasta();
            var pastaOrigem = Rede.NovaPasta();
            var servidor = new ServidorProcessador<ProcessadorEnvioArquivo>("127.0.0.1", porta);
            servidor.ClienteConectado += (s, e) =>
                ((ClienteProcessador<ProcessadorEnvioArquivo>)e.Cliente).Processador.DiretorioDeArquivos = pastaServidor;
            Rede.Iniciar(servidor);
            try
            {
                // Bigger than one 100 KB fragment, so the exchange runs over several packets.
                var conteudo = Enumerable.Range(0, 250 * 1024).Select(i => (byte)(i * 7)).ToArray();
                File.WriteAllBytes(Path.Combine(pastaOrigem, "envio.bin"), conteudo);
                File.WriteAllBytes(Path.Combine(pastaServidor, "remoto.bin"), conteudo.Reverse().ToArray());

                using (var cliente = new ClienteProcessador<ProcessadorEnvioArquivo>(new TcpClient("127.0.0.1", porta)))
                {
                    cliente.Processador.DiretorioDeArquivos = pastaCliente;
                    cliente.Iniciar();

                    Assert.True(Task.Run(() => cliente.Processador.EnviarArquivo(Path.Combine(pastaOrigem, "envio.bin"))).Wait(30000));
                    Assert.Equal(conteudo, File.ReadAllBytes(Path.Combine(pastaServidor, "envio.bin")));
                    // A second file on the same connection waits for its own end.
                    File.WriteAllBytes(Path.Combine(pastaOrigem, "segundo.bin"), conteudo.Take(1000).ToArray());
                    Assert.True(Task.Run(() => cliente.Processador.EnviarArquivo(Path.Combine(pastaOrigem, "segundo.bin"))).Wait(30000));
                    Assert.Equal(conteudo.Take(1000), File.ReadAllBytes(Path.Combine(pastaServidor, "segundo.bin")));

                    Assert.True(Task.Run(() => cliente.Processador.SolicitarArquivo("remoto.bin")).Wait(30000));
                    Assert.Equal(conteudo.Reverse().ToArray(), File.ReadAllBytes(Path.Combine(pastaCliente, "remoto.bin")));
                }
            }
            finally
            {
                servidor.Finalizar();
            }
        }
    }
}
