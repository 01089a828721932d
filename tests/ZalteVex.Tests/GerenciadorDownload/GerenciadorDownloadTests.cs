/*
 * Drives the download manager window through TelaDeDownload and checks what it leaves on disk,
 * with one AmbienteDeDownload shared by the whole class. Most tests ask the fixture for a new
 * update folder, open a window, move branches into the selected list, click tree nodes and
 * buttons, and compare the texts of the message boxes that TelaDeDownload reads and closes. Once
 * the window is disposed they inspect that folder: ATUALIZACAO.txt read as INI, the extracted
 * files at its root, and the zips set aside in INSTALLCAIXA. One test starts two copies of the
 * program as processes and waits on /proc/locks. The last test calls MapeadorLinksURL directly,
 * with no window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IniParser;
using IniParser.Model;
using Xunit;
using ZalteVex.GerenciadorDownload;
using ZalteVex.Utilidades;

namespace ZalteVex.Tests.GerenciadorDownload
{
    /// <summary>
    /// xUnit creates a single AmbienteDeDownload and passes it to every test in this class. State
    /// left by one test is therefore seen by the next, which is why tests that write files first
    /// ask for a new update folder.
    /// </summary>
    public class GerenciadorDownloadTests : IClassFixture<AmbienteDeDownload>
    {
        /// <summary>
        /// Both texts are compared exactly with the message boxes the window shows, so any change
        /// to the program's wording fails these tests.
        /// </summary>
        private const string Sucesso = "Pacote de atualização gerado com sucesso!";
        private const string SemFilial = "É necessário selecionar uma filial para atualização.";
        private readonly AmbienteDeDownload _ambiente;

        public GerenciadorDownloadTests(AmbienteDeDownload ambiente)
        {
            _ambiente = ambiente;
        }

        [Fact]
        public void Abrir_MostraAArvoreOsZipsDaListagemEAsFiliaisComCaixaAberto()
        {
            _ambiente.NovaPastaDeAtualizacao();
            using (var tela = new TelaDeDownload())
            {
                // The order matters: the list must hold exactly "1" then "2".
                Assert.Equal(new[] { "1", "2" }, tela.Itens("lstFiliais"));
                // Single() fails the test unless the tree has exactly one root node.
                var raiz = tela.Controle<TreeView>("trvDiretorios").Nodes.Cast<TreeNode>().Single();
                Assert.Equal("Rotinas", raiz.Text);
                Assert.Equal("Rotina 2075", raiz.Nodes.Cast<TreeNode>().Single().Text);

                // ClicarNo walks the node texts down from the root, then calls the click handler
                // directly with that node.
                tela.ClicarNo("Rotinas", "Rotina 2075");
                Assert.Equal(new[] { "ROTINA2075_A.zip", "ROTINA2075_B.zip" }, tela.Itens("lstArquivosDownload"));

                // A folder node gathers the listings of the pages below it.
                tela.Controle<ListBox>("lstArquivosDownload").DataSource = null;
                // The list was cleared just before this click, so the next assertion shows that
                // the folder click itself refilled the list; otherwise it could still be holding
                // the previous page's listing.
                tela.ClicarNo("Rotinas");
                Assert.Equal(new[] { "ROTINA2075_A.zip", "ROTINA2075_B.zip" }, tela.Itens("lstArquivosDownload"));
                // Loading the window and clicking the nodes must not raise a single message box.
                Assert.Empty(tela.Mensagens);
            }
        }

        [Fact]
        public void GerarAtualizacao_DoisZipsParaUmaFilial_DescompactaIndexaOsHashesEPreparaOsZips()
        {
            var atualizacao = _ambiente.NovaPastaDeAtualizacao();
            using (var tela = new TelaDeDownload())
            {
                // A branch must be in the selected list before a download. Without it btnTodos
                // only shows SemFilial, as the Avisos test shows.
                tela.Selecionar("lstFiliais", "1");
                tela.Clicar("btnSelUm");
                tela.ClicarNo("Rotinas", "Rotina 2075");
                tela.Selecionar("lstArquivosDownload", "ROTINA2075_A.zip");
                tela.Clicar("btnTodos");
                tela.Selecionar("lstArquivosDownload", "ROTINA2075_B.zip");
                tela.Clicar("btnTodos");

                // Each btnTodos click with one zip selected produces its own package, so there are
                // two success messages.
                Assert.Equal(new[] { Sucesso, Sucesso }, tela.Mensagens);
            }

            var indice = LerIndice(atualizacao);
            // GERAL comes first, then the chosen branch. Branch 2 is never selected, so it has no
            // section.
            Assert.Equal(new[] { "GERAL", "1" }, indice.Sections.Select(s => s.SectionName));
            foreach (var secao in new[] { "GERAL", "1" })
            {
                // Each section maps the name of an extracted dll to the hash of its text content,
                // so every zip adds one key to every section.
                Assert.Equal(HashMD5.ObterHashDoTexto("conteudo A"), indice[secao]["ROTINA2075A.dll"]);
                Assert.Equal(HashMD5.ObterHashDoTexto("conteudo B"), indice[secao]["ROTINA2075B.dll"]);
            }
            // The dll is extracted into the root of the update folder.
            Assert.Equal("conteudo B", File.ReadAllText(Path.Combine(atualizacao, "ROTINA2075B.dll")));
            // The downloaded zips end up in INSTALLCAIXA and none stay at the root. Arquivos sorts
            // the names, so the order does not depend on the file system.
            Assert.Equal(new[] { "ROTINA2075_A.zip", "ROTINA2075_B.zip" }, Arquivos(Path.Combine(atualizacao, "INSTALLCAIXA")));
            Assert.DoesNotContain(Arquivos(atualizacao), a => a.EndsWith(".zip"));
        }

        [Fact]
        public void AtualizacaoPorArquivo_UsaOZipLocalSemDownload()
        {
            var atualizacao = _ambiente.NovaPastaDeAtualizacao();
            // The GUID in "N" format (32 hex digits, no hyphens) gives a folder name no other test
            // uses, outside the served folder, so this zip cannot be downloaded.
            var pastaLocal = Path.Combine(_ambiente.Pasta, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pastaLocal);
            var zip = Path.Combine(pastaLocal, "ROTINA2075_C.zip");
            AmbienteDeDownload.CriarZip(zip, "ROTINA2075C.dll", "conteudo C");

            using (var tela = new TelaDeDownload())
            {
                tela.Selecionar("lstFiliais", "2");
                tela.Clicar("btnSelUm");
                // The second tab holds the update built from a local zip file.
                tela.Controle<TabControl>("tabControl1").SelectedIndex = 1;
                tela.Controle<TextBox>("txtCaminhoArquivoZIP").Text = zip;
                tela.Clicar("btnGerarAtualizacaoArquivo");

                Assert.Equal(new[] { Sucesso }, tela.Mensagens);
            }

            var indice = LerIndice(atualizacao);
            // Only branch 2 was selected, so its section stands next to GERAL.
            Assert.Equal(new[] { "GERAL", "2" }, indice.Sections.Select(s => s.SectionName));
            Assert.Equal(HashMD5.ObterHashDoTexto("conteudo C"), indice["2"]["ROTINA2075C.dll"]);
            Assert.Equal(new[] { "ROTINA2075_C.zip" }, Arquivos(Path.Combine(atualizacao, "INSTALLCAIXA")));
            // The local zip is gone from its source path and now sits in INSTALLCAIXA.
            Assert.False(File.Exists(zip));
        }

        [Fact]
        public void SelecionarTodasERemoverTodas_MovemAsFiliaisEntreAsListas()
        {
            _ambiente.NovaPastaDeAtualizacao();
            using (var tela = new TelaDeDownload())
            {
                // btnSelTodos moves every branch, and btnRemTodos returns them in their original
                // order.
                tela.Clicar("btnSelTodos");
                Assert.Empty(tela.Itens("lstFiliais"));
                Assert.Equal(new[] { "1", "2" }, tela.Itens("lstFiliaisSelecionadas"));

                tela.Clicar("btnRemTodos");
                Assert.Equal(new[] { "1", "2" }, tela.Itens("lstFiliais"));
                Assert.Empty(tela.Itens("lstFiliaisSelecionadas"));
            }
        }

        [Fact]
        public void SegundaExecucao_EnquantoUmaRoda_TerminaSemAbrirOutraJanela()
        {
            // A copy of the program, so that its settings file is its own.
            var pasta = Path.Combine(_ambiente.Pasta, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            // The copy takes every file next to the program's assembly except .xml files.
            foreach (var arquivo in Directory.GetFiles(Path.GetDirectoryName(typeof(frmPrincipal).Assembly.Location)))
                if (!arquivo.EndsWith(".xml"))
                    File.Copy(arquivo, Path.Combine(pasta, Path.GetFileName(arquivo)));

            // Disposing a Process does not stop it, which is why the finally block below kills the
            // first instance.
            using (var primeira = Iniciar(pasta))
            {
                try
                {
                    // The running instance holds its lock (listed in /proc/locks under its pid).
                    Assert.True(Aguardar(() => File.ReadAllLines("/proc/locks").Any(l => l.Split(' ').Contains(primeira.Id.ToString()))));

                    // The second instance starts only after the first one's lock shows up, so it
                    // always finds that lock already taken.
                    using (var segunda = Iniciar(pasta))
                    {
                        // The second instance has up to 60 s to exit. Exit code 0 means it ended
                        // normally, and the first instance must still be running afterwards.
                        Assert.True(segunda.WaitForExit(60000));
                        Assert.Equal(0, segunda.ExitCode);
                    }
                    Assert.False(primeira.HasExited);
                }
                finally
                {
                    // Killing the first instance in finally stops it even when an assertion fails.
                    // WaitForExit then lets the process end before the test moves on.
                    primeira.Kill();
                    primeira.WaitForExit();
                }
            }
        }

        [Fact]
        public void Avisos_SemFilialOuSemArquivoEscolhido_NadaEGerado()
        {
            // The folder is never created, as the last assertion checks, because every attempt
            // here is refused.
            var atualizacao = _ambiente.NovaPastaDeAtualizacao();
            using (var tela = new TelaDeDownload())
            {
                // The steps produce the three messages in order. btnTodos with no branch gives
                // SemFilial. With branch 1 selected but no zip chosen it asks for an item. With
                // the branch removed again, the file tab's button gives SemFilial.
                tela.ClicarNo("Rotinas", "Rotina 2075");
                tela.Clicar("btnTodos");
                tela.Selecionar("lstFiliais", "1");
                tela.Clicar("btnSelUm");
                // Passing null sets SelectedIndex to -1.
                tela.Selecionar("lstArquivosDownload", null);
                tela.Clicar("btnTodos");
                tela.Selecionar("lstFiliaisSelecionadas", "1");
                tela.Clicar("btnRemUm");
                tela.Controle<TabControl>("tabControl1").SelectedIndex = 1;
                tela.Clicar("btnGerarAtualizacaoArquivo");

                Assert.Equal(new[] { SemFilial, "É necessário selecionar um item para download!", SemFilial }, tela.Mensagens);
            }
            Assert.False(Directory.Exists(atualizacao));
        }

        [Fact]
        public void DownloadQueFalha_AvisaENaoDescompactaNemPreparaOZip()
        {
            var atualizacao = _ambiente.NovaPastaDeAtualizacao();
            // The zip is created in the served folder so that it appears in the listing.
            var sumido = Path.Combine(_ambiente.PastaServida, "ROTINA2075_SUMIDO.zip");
            AmbienteDeDownload.CriarZip(sumido, "ROTINA2075S.dll", "conteudo S");
            using (var tela = new TelaDeDownload())
            {
                tela.Selecionar("lstFiliais", "1");
                tela.Clicar("btnSelUm");
                tela.ClicarNo("Rotinas", "Rotina 2075");
                // Listed, then gone from the server before the download.
                File.Delete(sumido);
                tela.Selecionar("lstArquivosDownload", "ROTINA2075_SUMIDO.zip");
                tela.Clicar("btnTodos");
                // The installation downloads every listed zip; the others still arrive.
                tela.Clicar("btnInstalacao");

                // The missing zip fails twice, once on btnTodos and once more during the
                // installation. Only the first message is checked for the HTTP 404 status.
                Assert.Equal(2, tela.Mensagens.Count);
                Assert.All(tela.Mensagens, m => Assert.StartsWith("Não foi possivel realizar o download.", m));
                Assert.Contains("404", tela.Mensagens.First());
            }
            // Nothing is extracted, although the folder exists because INSTALLCAIXA was created
            // inside it.
            Assert.Empty(Arquivos(atualizacao));
            Assert.Equal(new[] { "ROTINA2075_A.zip", "ROTINA2075_B.zip" }, Arquivos(Path.Combine(atualizacao, "INSTALLCAIXA")));
        }

        [Fact]
        public void Listagem_ComLinkParaARaizEHrefSemAspas_MapeiaCadaLink()
        {
            // The listing has a link to the root "/" and an href with no quotes.
            var links = new MapeadorLinksURL().Mapear("<a href=\"/\">Inicio</a> <a href=ROTINA2075_C.zip>ROTINA2075_C.zip</a>", "http://127.0.0.1/rotina2075/");

            Assert.Equal(new[] { "/", "ROTINA2075_C.zip" }, links.Select(l => l.Nome));
            // "/" is mapped as a directory and the zip as a file.
            Assert.Equal(new[] { TipoLink.Diretorio, TipoLink.Arquivo }, links.Select(l => l.Tipo).ToArray());
            // The download link is the listing's base URL followed by the href.
            Assert.Equal("http://127.0.0.1/rotina2075/ROTINA2075_C.zip", links[1].LinkDownload);
        }

        private static IniData LerIndice(string atualizacao)
        {
            // ATUALIZACAO.txt is parsed as INI text, with one section per branch plus GERAL.
            return new FileIniDataParser().ReadFile(Path.Combine(atualizacao, "ATUALIZACAO.txt"));
        }

        private static string[] Arquivos(string pasta)
        {
            // Returns file names only, sorted, so comparisons do not depend on the order the file
            // system lists them in.
            return Directory.GetFiles(pasta).Select(Path.GetFileName).OrderBy(a => a).ToArray();
        }

        private Process Iniciar(string pasta)
        {
            // The exe runs under mono. Its path is quoted so that spaces survive. The working
            // directory is the fixture's folder, not the copy.
            return Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(pasta, "ZalteVex.GerenciadorDownload.exe") + "\"")
            {
                UseShellExecute = false,
                WorkingDirectory = _ambiente.Pasta
            });
        }

        private static bool Aguardar(Func<bool> condicao)
        {
            // Polls every 100 ms, up to 600 times (about 60 s). The final evaluation lets a
            // condition that turns true after the last check still count.
            for (var i = 0; i < 600 && !condicao(); i++)
                System.Threading.Thread.Sleep(100);
            return condicao();
        }
    }
}
