/*
 * Sets up, for the download manager tests, a python3 HTTP server over a temporary folder, a
 * download listing in the working directory pointing at it, the database settings and the PCCAIXA
 * rows, and undoes all of it in Dispose. The constructor saves the Registro singleton's database
 * and receiving folder before replacing them, and Dispose restores them with the working
 * directory. Instances should therefore not overlap: a second one would save the first one's
 * values. The server starts on port 0, and the port it actually binds is read from its first
 * output line and written into the listing's link.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using ZalteVex.Definicoes.Servidor;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using ZalteVex.Tests.Persistencia;

namespace ZalteVex.Tests.GerenciadorDownload
{
    /// <summary>
    /// What the download manager reads: a local static HTTP server (python3 -m http.server) over a
    /// folder with two zips in the sub-folder rotina2075, arquivosdownload.xml in the working
    /// directory pointing at it, the settings pointing at the central stand-in, and PCCAIXA rows
    /// of branches 1 (two checkouts) and 2, plus 99 and a closed checkout of 3 that are not listed.
    /// </summary>
    public sealed class AmbienteDeDownload : IDisposable
    {
        /// <summary>
        /// A new folder per instance, named with a dashless GUID, so runs do not collide; Dispose
        /// deletes it recursively.
        /// </summary>
        public readonly string Pasta = Path.Combine(Path.GetTempPath(), "gerenciadordownload-" + Guid.NewGuid().ToString("N"));
        public readonly string PastaServida;
        private readonly Process _servidor;
        /// <summary>
        /// Captured at field initialization, before the constructor changes the working directory.
        /// </summary>
        private readonly string _diretorioOriginal = Environment.CurrentDirectory;
        private readonly global::ZalteVex.Definicoes.Servidor.BancoDeDados _bancoOriginal;
        private readonly string _recebimentoOriginal;

        public AmbienteDeDownload()
        {
            var registro = Registro.GetInstance();
            _bancoOriginal = registro.BancoDeDados;
            _recebimentoOriginal = registro.DiretorioRecebimentoArquivos;
            registro.BancoDeDados = new global::ZalteVex.Definicoes.Servidor.BancoDeDados
            {
                DefinicaoSimples = false,
                Endereco = "127.0.0.1",
                Porta = "1521",
                NomeDoServico = "XE",
                TipoServico = "SERVICE_NAME",
                Usuario = "ZALTEVEX",
                Senha = "zaltevex"
            };

            // Branch 1 gets checkouts 1 and 2, branch 2 gets 3, branch 99 gets 4, and branch 3
            // gets checkout 5 closed today through Dtfim.
            using (var persistencia = BancoDeTeste.NovaConexao(typeof(PCCAIXA)))
            {
                persistencia.Persistir(TipoPersistencia.Inserir, new PCCAIXA { Numcaixa = 1, Codfilial = "1" });
                persistencia.Persistir(TipoPersistencia.Inserir, new PCCAIXA { Numcaixa = 2, Codfilial = "1" });
                persistencia.Persistir(TipoPersistencia.Inserir, new PCCAIXA { Numcaixa = 3, Codfilial = "2" });
                persistencia.Persistir(TipoPersistencia.Inserir, new PCCAIXA { Numcaixa = 4, Codfilial = "99" });
                persistencia.Persistir(TipoPersistencia.Inserir, new PCCAIXA { Numcaixa = 5, Codfilial = "3", Dtfim = DateTime.Today });
            }

            PastaServida = Path.Combine(Pasta, "servida", "rotina2075");
            Directory.CreateDirectory(PastaServida);
            // Two zips with one entry each, served under /rotina2075/.
            CriarZip(Path.Combine(PastaServida, "ROTINA2075_A.zip"), "ROTINA2075A.dll", "conteudo A");
            CriarZip(Path.Combine(PastaServida, "ROTINA2075_B.zip"), "ROTINA2075B.dll", "conteudo B");

            // Port 0 lets the system pick a free port, -u keeps the output unbuffered so the first
            // line arrives at once, and --bind limits the server to the loopback address.
            _servidor = Process.Start(new ProcessStartInfo("python3", "-u -m http.server 0 --bind 127.0.0.1 --directory \"" + Path.Combine(Pasta, "servida") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // Reads stderr, where the server logs requests, continuously so that pipe never fills
            // and stalls the server.
            _servidor.BeginErrorReadLine();
            var porta = Regex.Match(_servidor.StandardOutput.ReadLine(), @"port (\d+)").Groups[1].Value;

            File.WriteAllText(Path.Combine(Pasta, "arquivosdownload.xml"),
                "<Listagem><Arquivos><Arquivo><Nome>Rotinas</Nome><Tipo>Diretorio</Tipo><Arquivos><Arquivo>" +
                "<Nome>Rotina 2075</Nome><Link>http://127.0.0.1:" + porta + "/rotina2075/</Link><Tipo>Arquivo</Tipo>" +
                "</Arquivo></Arquivos></Arquivo></Arquivos></Listagem>");
            // The listing file is read from the working directory, so the directory is moved to
            // the folder that holds it.
            Environment.CurrentDirectory = Pasta;
        }

        /// <summary>A new empty receiving folder in the settings; returns its ATUALIZACAO folder.</summary>
        public string NovaPastaDeAtualizacao()
        {
            // Only the path is set under a new GUID name; the folder itself is not created here.
            var recebimento = Path.Combine(Pasta, Guid.NewGuid().ToString("N"));
            Registro.GetInstance().DiretorioRecebimentoArquivos = recebimento;
            return Path.Combine(recebimento, "ATUALIZACAO");
        }

        /// <summary>
        /// Writes the text as UTF-8 without a byte order mark into a single-entry zip.
        /// </summary>
        public static void CriarZip(string zip, string arquivo, string conteudo)
        {
            using (var arquivoZip = ZipFile.Open(zip, ZipArchiveMode.Create))
            using (var escritor = new StreamWriter(arquivoZip.CreateEntry(arquivo).Open(), new UTF8Encoding(false)))
                escritor.Write(conteudo);
        }

        public void Dispose()
        {
            // The server is stopped and waited for before the folder is deleted, since it serves
            // files from it.
            _servidor.Kill();
            _servidor.WaitForExit();
            Environment.CurrentDirectory = _diretorioOriginal;
            var registro = Registro.GetInstance();
            registro.BancoDeDados = _bancoOriginal;
            registro.DiretorioRecebimentoArquivos = _recebimentoOriginal;
            Directory.Delete(Pasta, true);
        }
    }
}
