/*
 * Runs a staged communication check against one register and marks each stage's checkbox as it
 * passes. Testar opens the dialog modally, and the first timer tick connects over TCP and hands
 * the socket to Cliente. From then on, replies drive the stages: CONEXAORECEBIDA leads to sending
 * random text, a matching RECEBIDO echo leads to a file request, a file found with the same
 * content leads to TESTARCONEXAOBANCO, and CONEXAOOK finishes the test. Failure paths store a
 * reason in _mensagem for btnDetalhes and enable btnFechar.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using System.IO;

using ZalteVex.Comunicacao;

namespace ZalteVex.CentralGerenciamento
{
    public partial class frmTestarComunicacao : Form
    {
        /// <summary>
        /// Fires once, one second after Load; its tick starts the test.
        /// </summary>
        private Timer _temporizador;
        /// <summary>
        /// Reason text that btnDetalhes shows; each failure path overwrites it.
        /// </summary>
        private string _mensagem;
        /// <summary>
        /// The 1024-character payload sent after CONEXAORECEBIDA, compared with the text echoed
        /// back in RECEBIDO.
        /// </summary>
        private string _textoEnviado;
        /// <summary>
        /// Provides DiretorioRecebimentoArquivos, the folder where the file stage looks for the
        /// transferred file.
        /// </summary>
        private Definicoes.Servidor.Registro _registro;

        /// <summary>
        /// Text the service is asked to write, taken from the current date and time and later
        /// compared with the file on disk.
        /// </summary>
        private string _conteudoArquivo = string.Empty;
        /// <summary>
        /// First holds the bare generated name sent in ARQUIVO, then the full local path. It stays
        /// empty until then, so ExcluirArquivoDeTeste finds no file to delete.
        /// </summary>
        private string _nomeDoArquivo = string.Empty;
        /// <summary>
        /// Kept so FormClosed can detach handlers and disconnect; stays null if the TCP connection
        /// was never made.
        /// </summary>
        private Cliente _cliente;

        public frmTestarComunicacao()
        {
            InitializeComponent();
            Load += frmTestarComunicacao_Load;
            FormClosed += frmTestarComunicacao_FormClosed;
        }

        private void frmTestarComunicacao_Load(object sender, EventArgs e)
        {
            _temporizador = new Timer();
            _temporizador.Tick += temporizador_Tick;
            _temporizador.Interval = 1000;
            _temporizador.Enabled = true;
        }

        /// <summary>
        /// However the dialog is closed, a test not yet started never starts, and the session of
        /// one still running is ended without its events reaching the closed dialog.
        /// </summary>
        private void frmTestarComunicacao_FormClosed(object sender, FormClosedEventArgs e)
        {
            _temporizador.Dispose();
            if (_cliente != null)
            {
                _cliente.MensagemRecebida -= cliente_MensagemRecebida;
                _cliente.Desconectado -= cliente_Desconectado;
                _cliente.Desconectar();
            }
        }

        private void temporizador_Tick(object sender, EventArgs e)
        {
            // Disabled and disposed before the test runs, so the test runs only once.
            _temporizador.Enabled = false;
            _temporizador.Dispose();

            ExecutarTeste(DefinicaoDoCaixa);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Removes the test file if it is still on disk, for example after a content mismatch
            // left it there.
            ExcluirArquivoDeTeste();
            Close();
        }

        private void ExcluirArquivoDeTeste()
        {
            if (File.Exists(_nomeDoArquivo))
            {
                File.Delete(_nomeDoArquivo);
            }
        }

        /// <summary>
        /// Sets caixa and registro before ShowDialog because the first tick reads both; the using
        /// disposes the form once the dialog returns.
        /// </summary>
        public static void Testar(IWin32Window janela, Controles.DefinicaoCaixaApresentacao caixa, Definicoes.Servidor.Registro registro)
        {
            using (var p = new frmTestarComunicacao())
            {
                p.DefinicaoDoCaixa = caixa;
                p._registro = registro;
                p.ShowDialog(janela);
            }
        }

        /// <summary>
        /// Each pass picks index (int)(NextDouble() * 62), which is always 0 to 61. For example,
        /// 0.999 * 62 = 61.9 gives 61, the final '0'.
        /// </summary>
        public string GetRandomString(Random rnd, int length)
        {
            string characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz1234567890";
            var stringBuilder = new StringBuilder();
            while (length-- > 0)
            {
                stringBuilder.Append(characters[(int)(rnd.NextDouble() * characters.Length)]);
            }
            return stringBuilder.ToString();
        }

        private void ExecutarTeste(Controles.DefinicaoCaixaApresentacao caixa)
        {
            try
            {
                // Connects synchronously, so an unreachable address throws here into the catch and
                // leaves every box indeterminate.
                var tcpClient = new System.Net.Sockets.TcpClient(caixa.Ip, 9899);

                ckbConectando.CheckState = CheckState.Checked;
                ckbConectando.Enabled = true;
                
                var cliente = new Cliente(tcpClient);
                _cliente = cliente;
                cliente.TimeOutLeitura = 10000;
                cliente.MensagemRecebida += cliente_MensagemRecebida;
                cliente.Desconectado += cliente_Desconectado;
                // The handlers are attached before Iniciar is called.
                cliente.Iniciar();
            }
            catch (Exception ex)
            {
                _mensagem = ex.Message;

                btnDetalhes.Visible = true;
                btnFechar.Enabled = true;
            }
        }

        private void cliente_Desconectado(object sender, ClienteDesconectadoEventArgs e)
        {
            // A clean disconnect only enables Fechar; one with an error also exposes its message
            // through Detalhes.
            if (e.ErroEncerramento != null)
            {
                _mensagem = e.ErroEncerramento.Message;

                btnDetalhes.Visible = true;
            }

            btnFechar.Enabled = true;
        }

        /// <summary>
        /// Separate if blocks, not else-if, test each reply against every command. The args are
        /// cast to ClienteConectadoEventArgs to reach the Cliente that replies go back through.
        /// </summary>
        private void cliente_MensagemRecebida(object sender, MensagemRecebidaEventArgs e)
        {
            if (e.StringRecebida == "CONEXAORECEBIDA")
            {
                ckbEnviandoMensagem.CheckState = CheckState.Checked;
                ckbEnviandoMensagem.Enabled = true;

                _textoEnviado = GetRandomString(new Random(), 1024);

                ((ClienteConectadoEventArgs)e).Cliente.Enviar(_textoEnviado);
            }

            if (e.StringRecebida.StartsWith("ERRO;"))
            {
                // Everything except the prefix becomes the reason, so "ERRO;timeout" becomes
                // "timeout".
                _mensagem = e.StringRecebida.Replace("ERRO;", string.Empty);

                btnDetalhes.Visible = true;
                btnFechar.Enabled = true;

                ((ClienteConectadoEventArgs)e).Cliente.Enviar("ENCERRADO");
                ((ClienteConectadoEventArgs)e).Cliente.Desconectar();
            }

            if (e.StringRecebida == "ARQUIVOENVIADO")
            {
                var recebidoComSucesso = false;
                var numeroDeTentativa = 0;

                // Polls once per second for up to 30 checks, giving the service about 30 seconds
                // to deliver the file. Finding the file ends the loop after that pass's sleep.
                while (!recebidoComSucesso && numeroDeTentativa < 30)
                {
                    if (File.Exists(_nomeDoArquivo))
                    {
                        recebidoComSucesso = true;
                        var conteudoRecebido = File.ReadAllText(_nomeDoArquivo);
                        
                        // Exact text match against the date-time string sent in ARQUIVO.
                        if (conteudoRecebido == _conteudoArquivo)
                        {
                            ckbEnvioArquivo.CheckState = CheckState.Checked;
                            ckbEnvioArquivo.Enabled = true;
                            
                            ExcluirArquivoDeTeste();

                            ((ClienteConectadoEventArgs)e).Cliente.Enviar("TESTARCONEXAOBANCO");
                        }
                        else
                        {
                            _mensagem = "O conteúdo do arquivo de teste recebido não é o mesmo solicitado para o serviço.";

                            btnDetalhes.Visible = true;
                            btnFechar.Enabled = true;

                            ((ClienteConectadoEventArgs)e).Cliente.Enviar("ENCERRADO");
                            ((ClienteConectadoEventArgs)e).Cliente.Desconectar();
                        }
                    }

                    numeroDeTentativa += 1;
                    System.Threading.Thread.Sleep(1000);
                }

                // Reached only when none of the 30 checks saw the file.
                if (!recebidoComSucesso)
                {
                    _mensagem = "Transmissão de arquivo não recebida, verifique as conexões FTP.";

                    btnDetalhes.Visible = true;
                    btnFechar.Enabled = true;

                    ((ClienteConectadoEventArgs)e).Cliente.Enviar("ENCERRADO");
                    ((ClienteConectadoEventArgs)e).Cliente.Desconectar();
                }
            }

            if (e.StringRecebida.StartsWith("CONEXAOOK"))
            {
                ckbTestarConexao.CheckState = CheckState.Checked;
                ckbTestarConexao.Enabled = true;

                // Fechar is enabled and the session closed before the final box is marked
                // finished.
                btnFechar.Enabled = true;

                ((ClienteConectadoEventArgs)e).Cliente.Enviar("ENCERRADO");
                ((ClienteConectadoEventArgs)e).Cliente.Desconectar();

                ckbTesteFinalizado.CheckState = CheckState.Checked;
                ckbTesteFinalizado.Enabled = true;
            }

            if (e.StringRecebida.StartsWith("RECEBIDO "))
            {
                // Drops the prefix and any NUL characters before comparing, so "RECEBIDO abc\0\0"
                // becomes "abc".
                var pacote = e.StringRecebida.Replace("RECEBIDO ", string.Empty).Replace("\0", string.Empty);

                if (_textoEnviado == pacote)
                {
                    ckbAguardandoResposta.CheckState = CheckState.Checked;
                    ckbAguardandoResposta.Enabled = true;

                    _conteudoArquivo = DateTime.Now.ToString();
                    // A new GUID-based name each run, so files from earlier runs are never
                    // mistaken for this one.
                    _nomeDoArquivo = Guid.NewGuid().ToString() + ".testecomunicacao";

                    ((ClienteConectadoEventArgs)e).Cliente.Enviar("ARQUIVO;" + _nomeDoArquivo + ";" + _conteudoArquivo);

                    // The full path is built only after sending, since the ARQUIVO command carries
                    // the bare name and this side checks the local folder.
                    _nomeDoArquivo = Path.Combine(_registro.DiretorioRecebimentoArquivos, _nomeDoArquivo);
                }
                else
                {
                    _mensagem = "O pacote recebido como resposta não é igual ao pacote enviado.";

                    btnDetalhes.Visible = true;
                    btnFechar.Enabled = true;

                    ((ClienteConectadoEventArgs)e).Cliente.Enviar("ENCERRADO");
                    ((ClienteConectadoEventArgs)e).Cliente.Desconectar();
                }
            }
        }

        /// <summary>
        /// Set by Testar before the dialog shows, then read by the first tick.
        /// </summary>
        public Controles.DefinicaoCaixaApresentacao DefinicaoDoCaixa { get; set; }

        private void btnDetalhes_Click(object sender, EventArgs e)
        {
            // Shows the most recently stored failure reason.
            MessageBox.Show(this, _mensagem, "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
