/*
 * Tests MonitoramentoDiretorio against the receiving folder set on the shared Registro. One test
 * calls the transfer directly, and the other starts monitoring and moves a file in whole. Each
 * test points DiretorioRecebimentoArquivos at a new folder, reads DiretorioProcessar after that
 * change, and restores the old value in finally.
 */
using System.IO;
using System.Linq;
using Xunit;
using ZalteVex.Comunicacao;
using ZalteVex.Definicoes.Servidor;

namespace ZalteVex.Tests.Comunicacao
{
    public class MonitoramentoDiretorioTests
    {
        [Fact]
        public void TransferirPastaProcessando_MoveSoOsPacotesConhecidosParaProcessar()
        {
            var registro = Registro.GetInstance();
            var anterior = registro.DiretorioRecebimentoArquivos;
            var recebimento = Rede.NovaPasta() + "/";
            registro.DiretorioRecebimentoArquivos = recebimento;
            try
            {
                // Three names with package prefixes, plus a .txt file and a .zip with an unknown
                // prefix.
                foreach (var nome in new[] { "venda_nf_1.zip", "complemento_2.zip", "recarga_3.zip", "leiame.txt", "outro.zip" })
                    File.WriteAllText(recebimento + nome, nome);

                new MonitoramentoDiretorio("").TransferirPastaProcessando();

                var processar = registro.DiretorioProcessar;
                // Only the three known packages arrive, in name order.
                Assert.Equal(new[] { "complemento_2.zip", "recarga_3.zip", "venda_nf_1.zip" },
                    Directory.GetFiles(processar).Select(Path.GetFileName).OrderBy(n => n));
                // Unknown files stay in the receiving folder rather than being moved or deleted.
                Assert.True(File.Exists(recebimento + "leiame.txt"));
                Assert.True(File.Exists(recebimento + "outro.zip"));
            }
            finally
            {
                registro.DiretorioRecebimentoArquivos = anterior;
            }
        }

        [Fact]
        public void IniciarEventoMonitoramento_ApanhaNaPastaDeRecebimentoOPacoteQueOAvisoNaoTrouxe()
        {
            var registro = Registro.GetInstance();
            var anterior = registro.DiretorioRecebimentoArquivos;
            var recebimento = Rede.NovaPasta() + "/";
            var fora = Rede.NovaPasta();
            registro.DiretorioRecebimentoArquivos = recebimento;
            try
            {
                var processar = registro.DiretorioProcessar;
                // Monitoring starts before the file arrives, so only its own checks can find it.
                new MonitoramentoDiretorio("").IniciarEventoMonitoramento();
                // Moved in whole, so the folder's watcher sees no write: the periodic look finds it.
                File.WriteAllText(Path.Combine(fora, "venda_1.zip"), "venda");
                File.Move(Path.Combine(fora, "venda_1.zip"), recebimento + "venda_1.zip");

                // Waits for the monitor's periodic pass to move the package into the processing
                // folder.
                Assert.True(Rede.Aguardar(() => File.Exists(Path.Combine(processar, "venda_1.zip")), 15000));
            }
            finally
            {
                // Restored even on failure, since Registro is shared with other tests.
                registro.DiretorioRecebimentoArquivos = anterior;
            }
        }
    }
}
