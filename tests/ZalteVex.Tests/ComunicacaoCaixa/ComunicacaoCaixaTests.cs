/*
 * Exercises the checkout side of communication. ColetorDeDados is given a ColetorDeTeste and must
 * send the files it reports to a file server and then delete them. ProcessadorCaixa compares a
 * checkout folder with a central folder and reports the binaries that differ. Both tests run real
 * connections on a free loopback port and stop everything they started in finally.
 */
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Xunit;
using ZalteVex.Comunicacao;
using ZalteVex.Comunicacao.Caixa;
using ZalteVex.Comunicacao.Caixa.Coletor;
using ZalteVex.Comunicacao.EnvioArquivo;
using ZalteVex.Tests.Comunicacao;

namespace ZalteVex.Tests.ComunicacaoCaixa
{
    public class ComunicacaoCaixaTests
    {
        [Fact]
        public void ColetorDeDados_EnviaOsArquivosColetadosEApagaOsEnviados()
        {
            var porta = Rede.PortaLivre();
            var coletados = Rede.NovaPasta();
            var recebidos = Rede.NovaPasta();
            File.WriteAllText(Path.Combine(coletados, "venda_1.zip"), "venda 1");
            File.WriteAllText(Path.Combine(coletados, "venda_2.zip"), "venda 2");
            var servidor = Rede.IniciarServidorDeArquivos(porta, recebidos);
            try
            {
                // The object array matches ColetorDeTeste's only constructor parameter, the folder
                // whose .zip files it reports.
                ColetorDeDados.DefinirInstancia<ColetorDeTeste>("127.0.0.1", porta, new object[] { coletados });

                // Sent files are deleted, so an emptied source folder marks the end. The contents
                // are then compared on the server.
                Assert.True(Rede.Aguardar(() => Directory.GetFiles(coletados).Length == 0));
                Assert.Equal("venda 1", File.ReadAllText(Path.Combine(recebidos, "venda_1.zip")));
                Assert.Equal("venda 2", File.ReadAllText(Path.Combine(recebidos, "venda_2.zip")));
            }
            finally
            {
                // Encerrar ends the collector that the static DefinirInstancia set up, so it does
                // not outlive the test.
                ColetorDeDados.Encerrar();
                servidor.Finalizar();
            }
        }

        [Fact]
        public void ProcessadorCaixa_InformaOsBinariosQueDiferemEntreAsPastas()
        {
            var porta = Rede.PortaLivre();
            var central = Rede.NovaPasta();
            var caixa = Rede.NovaPasta();
            File.WriteAllText(Path.Combine(central, "igual.dll"), "mesmo");
            File.WriteAllText(Path.Combine(caixa, "igual.dll"), "mesmo");
            File.WriteAllText(Path.Combine(central, "alterado.exe"), "versao 1");
            File.WriteAllText(Path.Combine(caixa, "alterado.exe"), "versao 2");
            File.WriteAllText(Path.Combine(caixa, "novo.dll"), "novo");
            File.WriteAllText(Path.Combine(caixa, "leiame.txt"), "ignorado");
            string[] diferentes = null;
            var servidor = new ServidorProcessador<ProcessadorCaixa>("127.0.0.1", porta);
            // Each server-side processor compares against the central folder and records the names
            // that AtualizarBinarios reports.
            servidor.ClienteConectado += (s, e) =>
            {
                var processador = ((ClienteProcessador<ProcessadorCaixa>)e.Cliente).Processador;
                processador.AtualizarBinarios += (p, a) => diferentes = a.Arquivos;
                processador.DefinirDiretorio(central);
            };
            Rede.Iniciar(servidor);
            try
            {
                using (var cliente = new ClienteProcessador<ProcessadorCaixa>(new TcpClient("127.0.0.1", porta)))
                {
                    // alterado.exe differs in content and novo.dll is missing from the central
                    // folder. igual.dll matches, and leiame.txt is left out as a non-binary.
                    cliente.Processador.DefinirDiretorio(caixa);
                    cliente.Processador.EnviarConfiguracoes();
                    cliente.Iniciar();

                    // InformacoesRemotas stays null until the reply arrives, so it marks the end
                    // of the exchange.
                    Assert.True(Rede.Aguardar(() => cliente.Processador.InformacoesRemotas != null));
                    Assert.Equal(new[] { "alterado.exe", "novo.dll" }, diferentes.OrderBy(n => n));
                    Assert.Equal(2, cliente.Processador.InformacoesRemotas.Length);
                }
            }
            finally
            {
                servidor.Finalizar();
            }
        }
    }
}
