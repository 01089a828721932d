/*
 * Runs a request/response file transfer over a Cliente, acting as either sender or receiver. The
 * sender announces the file's name, size and MD5 hash, and the receiver opens a temporary file and
 * asks for fragments one at a time, each at most Configuracao.TamanhoDoPacote bytes. On
 * completion, the receiver moves the file into DiretorioDeArquivos, checks the hash, and reports
 * success or asks for a full resend. EnviarArquivo and SolicitarArquivo block on ManualResetEvents
 * that handlers on the client's reading thread set on completion, error or Dispose.
 */
using System;
using System.Threading;
using System.IO;

using ZalteVex.Comunicacao;
using ZalteVex.Utilidades;

namespace ZalteVex.Comunicacao.EnvioArquivo
{
    public class ProcessadorEnvioArquivo:IProcessadorDeMensagens, IDisposable
    {
        #region Variáveis

        private Cliente _cliente;
        /// <summary>
        /// Non-null while this side awaits a reply to its last request; cleared when the expected
        /// reply arrives.
        /// </summary>
        private PacoteEnvioArquivo _ultimaSolicitacao;
        
        public ProcessadorEnvioArquivo()
        {
            // Signalled when the outgoing file is done or has failed; EnviarArquivo waits on it.
            _envioArquivoManualResetEvent = new ManualResetEvent(false);
            DiretorioDeArquivos = Directory.GetCurrentDirectory();
        }

        private ManualResetEvent _envioArquivoManualResetEvent;
        /// <summary>
        /// The file currently being sent or received, with its open stream. Both roles share it, so
        /// starting another transfer replaces it.
        /// </summary>
        private IdentificacaoDoArquivo _arquivoEmTrafego;
        /// <summary>
        /// Full path of the file being sent, kept so a hash failure can restart the send.
        /// </summary>
        private string _nomeDoArquivo;
        /// <summary>
        /// Set by LiberarComErro or Dispose and checked after a waiter wakes; each blocking call
        /// clears it first.
        /// </summary>
        private Exception _erroEnvio;
        #endregion

        #region Processar mensagem
        /// <summary>
        /// Cliente calls this on its reading thread for every incoming message; an unparsable
        /// message arrives as ErroSerializacao.
        /// </summary>
        public void ProcessarMensagem(MensagemRecebidaEventArgs mensagem)
        {
            PacoteEnvioArquivo pacote = PacoteEnvioArquivo.Desserializar(mensagem.ValorRecebido);
            this.ProcessarPacote(mensagem, pacote);
        }

        //Observe que o protocolo de envio de mensagem utiliza a rede de Response (resostatos) Request (Solicitações), 
        //mesmo que as mensagens sejam enviadas de forma assíncrona
        private void ProcessarPacote(MensagemRecebidaEventArgs mensagem, PacoteEnvioArquivo pacote)
        {
            try
            {
                // Commands not listed here are ignored.
                switch (pacote.Comando)
                {
                    case ProtocoloEnvioArquivo.PrepararRecebimento:
                        this.PrepararRecebimento(pacote);
                        break;
                    case ProtocoloEnvioArquivo.EnviarFragmento:
                        this.EnviarFragmento(pacote);
                        break;
                    case ProtocoloEnvioArquivo.ReceberFragmento:
                        this.ReceberFragmento(pacote);
                        break;
                    case ProtocoloEnvioArquivo.ContinuarRecebimento:
                        this.ContinuarRecebimento(pacote);
                        break;
                    case ProtocoloEnvioArquivo.ErroSerializacao:
                        this.ErroSerializacao(pacote);
                        break;
                    case ProtocoloEnvioArquivo.ReenviarUltimoPacote:
                        this.ReenviarUltimoPacote(pacote);
                        break;
                    case ProtocoloEnvioArquivo.FinalizarEnvioHashInvalido:
                        this.FinalizarEnvioHashInvalido(pacote);
                        break;
                    case ProtocoloEnvioArquivo.FinalizarEnvio:
                        this.FinalizarEnvio(pacote);
                        break;
                    case ProtocoloEnvioArquivo.SolicitarEnvioDeArquivo:
                        this.SolicitarEnvioDeArquivo(pacote);
                        break;
                    case ProtocoloEnvioArquivo.ErroEnvio:
                        this.ErroEnvio(pacote);
                        break;
                }
            }
            catch (Exception erro)
            {
                this.NotificarErro(erro);
            }
        }

        /// <summary>
        /// Runs on the side holding the file: the bare name is looked up in DiretorioDeArquivos and
        /// the file is sent without blocking.
        /// </summary>
        private void SolicitarEnvioDeArquivo(PacoteEnvioArquivo pacote)
        {
            this.EnviarArquivoAsync(Path.Combine(this.DiretorioDeArquivos, pacote.Arquivo.Nome));
        }

        /// <summary>
        /// The receiver deleted a file whose hash did not match, so the whole file is sent again
        /// from the start while EnviarArquivo keeps waiting.
        /// </summary>
        private void FinalizarEnvioHashInvalido(PacoteEnvioArquivo pacote)
        {
            this.LiberarArquivoEnviado();
            this.EnviarArquivoAsync(_nomeDoArquivo);
        }

        /// <summary>
        /// Reenvia o último pacote enviado caso o mesmo não tenha chegado corretamente no cliente,
        /// a diferença de processamento é feita pelo seu cliente.
        /// Este protocolo de comunicação pode possuir deferença do Full Duplex e Half Duplex caso 
        /// estiver em Full Duplex (sem portas de comunicação coincidentes) suportará envios assíncronos.
        /// </summary>
        /// <param name="pacote"></param>
        private void ReenviarUltimoPacote(PacoteEnvioArquivo pacote)
        {
            if (_ultimaSolicitacao != null)
            {
                // Writes again the bytes Cliente last sent, then sleeps on the reading thread.
                // From the reset value of 100, the sleeps go 110, 120 … up to 1010 ms, where they
                // stay because values above 1000 add nothing.
                _cliente.ReenviarUltimaMensagem();

                //Mantém total de envios em menos de 100 por segundo 
                Thread.Sleep(_tempoEspera = _tempoEspera + (_tempoEspera > 1000 ? 0 : 10));
            }
        }

        /// <summary>
        /// Set by ClienteProcessador's constructor, before Iniciar can start reading.
        /// </summary>
        public void DefinirCliente(Cliente cliente)
        {
            _cliente = cliente;
        }

        /// <summary>
        /// The receiver confirmed the file, so the stream is closed and EnviarArquivo is released
        /// even if closing fails.
        /// </summary>
        private void FinalizarEnvio(PacoteEnvioArquivo pacote)
        {
            try
            {
                this.LiberarArquivoEnviado();
            }
            catch (Exception erro)
            {
                this.NotificarErro(erro);
            }
            finally
            {
                _envioArquivoManualResetEvent.Set();
            }
        }

        /// <summary>
        /// Requires a transfer in progress; _arquivoEmTrafego is null afterwards.
        /// </summary>
        private void LiberarArquivoEnviado()
        {
            _arquivoEmTrafego.Arquivo.Close();
            _arquivoEmTrafego.Arquivo.Dispose();
            _arquivoEmTrafego = null;
        }

        /// <summary>
        /// Receiver side. Fragments for another hash, or with no transfer open, are dropped. A
        /// fragment whose content length differs from its declared size is not written, and a
        /// resend is requested instead.
        /// </summary>
        private void ReceberFragmento(PacoteEnvioArquivo pacote)
        {
            try
            {
                if (_arquivoEmTrafego != null && _arquivoEmTrafego.Hash == pacote.Arquivo.Hash)
                {
                    if (pacote.Arquivo.TamanhoDoFragmento != pacote.Arquivo.Conteudo.Length)
                    {
                        SolicitarReenvio();
                        return;
                    }

                    _ultimaSolicitacao = null;

                    // Example: a 256000-byte file with 102400-byte packets arrives as 102400,
                    // 102400 and 51200 bytes. The third write brings the count to 256000 and ends
                    // the transfer.
                    _arquivoEmTrafego.TamanhoTotalTrafegado += pacote.Arquivo.Conteudo.Length;
                    _arquivoEmTrafego.Arquivo.Write(pacote.Arquivo.Conteudo, 0, pacote.Arquivo.Conteudo.Length);

                    if (_arquivoEmTrafego.TamanhoTotalTrafegado < _arquivoEmTrafego.TamanhoDoArquivo)
                    {
                        this.EnviarSolicitacao(new PacoteEnvioArquivo(ProtocoloEnvioArquivo.EnviarFragmento, _arquivoEmTrafego));
                    }
                    else
                    {
                        this.FinalizarRecebimento(pacote);
                    }
                }
            }
            catch (Exception erro)
            {
                this.NotificarErro(erro);
            }
        }

        /// <summary>
        /// Requires the temporary file to exist; any existing destination file is replaced.
        /// </summary>
        private void FinalizarRecebimento(PacoteEnvioArquivo pacote)
        {
            try
            {
                _arquivoEmTrafego.Arquivo.Flush();
                _arquivoEmTrafego.Arquivo.Close();
                _arquivoEmTrafego.Arquivo.Dispose();

                string nomeDoArquivo = Path.Combine(this.DiretorioDeArquivos, pacote.Arquivo.Nome);

                //Asseguta sucesso de MOVE de arquivo temporario para pasta destino
                if (File.Exists(nomeDoArquivo))
                {
                    File.Delete(nomeDoArquivo);
                }

                File.Move(pacote.Arquivo.ObterNomeTemporario(), nomeDoArquivo);

                // The hash is checked after the move, so a mismatched file is deleted from the
                // destination, not from the temp directory.
                if (pacote.Arquivo.Hash != HashMD5.ObterHashDoArquivo(nomeDoArquivo))
                {
                    //Realiza nova solicitação de arquivo de término de arquivo caso o Hash esteja incorreto
                    File.Delete(nomeDoArquivo);
                    _cliente.Enviar(new PacoteEnvioArquivo(ProtocoloEnvioArquivo.FinalizarEnvioHashInvalido, _arquivoEmTrafego).Serializar());
                }
                else
                {
                    //Finaliza o envio do arquivo e libera o processador para processar o próximo arquivo 
                    _cliente.Enviar(new PacoteEnvioArquivo(ProtocoloEnvioArquivo.FinalizarEnvio, _arquivoEmTrafego).Serializar());
                    // Only success wakes SolicitarArquivo; after a hash failure it keeps waiting
                    // for the resent file.
                    LiberarSolicitacaoArquivo();
                }
            }
            catch(Exception erro)
            {
                this.NotificarErro(erro);
            }
        }

        /// <summary>
        /// Liberar Arquivo Async para processar o próximo arquivo
        /// </summary>
        private void LiberarSolicitacaoArquivo()
        {
            // Null unless a SolicitarArquivo call is waiting.
            if (_solicitarArquivoManualResetEvent != null)
            {
                _solicitarArquivoManualResetEvent.Set();
            }
        }

        /// <summary>
        /// Recording the packet lets ErroSerializacao and ReenviarUltimoPacote know that a reply is
        /// awaited.
        /// </summary>
        private void EnviarSolicitacao(PacoteEnvioArquivo ultimaSolicitacao)
        {
            _ultimaSolicitacao = ultimaSolicitacao;
            _cliente.Enviar(_ultimaSolicitacao.Serializar());
        }

        /// <summary>
        /// Libera quem aguarda o envio deste lado e avisa o outro lado, que também aguarda.
        /// </summary>
        private void NotificarErro(Exception erro)
        {
            this.LiberarComErro(erro);
            // The peer's ErroEnvio handler does not reply, so errors do not bounce back and forth.
            _cliente.Enviar(new PacoteEnvioArquivo(ProtocoloEnvioArquivo.ErroEnvio, new IdentificacaoDoArquivo()).Serializar());
        }

        /// <summary>
        /// The peer reported a failure, so local waiters wake and throw an IOException.
        /// </summary>
        private void ErroEnvio(PacoteEnvioArquivo pacote)
        {
            this.LiberarComErro(new IOException("O envio do arquivo falhou no outro lado da conexão."));
        }

        /// <summary>
        /// Sets both events, waking whichever of EnviarArquivo or SolicitarArquivo is waiting.
        /// </summary>
        private void LiberarComErro(Exception erro)
        {
            _erroEnvio = erro;
            LiberarSolicitacaoArquivo();
            _envioArquivoManualResetEvent.Set();
        }

        private void ErroSerializacao(PacoteEnvioArquivo pacote)
        {
            //uma solicitacao de envio indica que o descritor tem que enviar nova mensagem
            if (_ultimaSolicitacao != null)
            {
                //Reenviar ultima mensagem caso a anterior enviada esteja corrompida
                this.SolicitarReenvio();
            }
        }

        /// <summary>
        /// The peer ignores this unless it has an outstanding request of its own.
        /// </summary>
        private void SolicitarReenvio()
        {
            _cliente.Enviar(new PacoteEnvioArquivo(ProtocoloEnvioArquivo.ReenviarUltimoPacote, new IdentificacaoDoArquivo()).Serializar());
        }

        private void ContinuarRecebimento(PacoteEnvioArquivo pacote)
        {
            try
            {
                if (_arquivoEmTrafego != null && _arquivoEmTrafego.Hash == pacote.Arquivo.Hash)
                {
                }
            }
            catch (Exception erro)
            {
                this.NotificarErro(erro);
            }
        }

        /// <summary>
        /// Sender side. The stream's position, not TamanhoTotalTrafegado, decides which bytes are
        /// read; requests for another hash are ignored.
        /// </summary>
        private void EnviarFragmento(PacoteEnvioArquivo pacote)
        {
            try
            {
                if (_arquivoEmTrafego != null)
                {
                    if (_arquivoEmTrafego.Hash == pacote.Arquivo.Hash)
                    {
                        _ultimaSolicitacao = null;
                        // Example: a 256000-byte file, a request reporting 204800 transferred and
                        // 102400-byte packets give min(51200, 102400) = 51200.
                        int tamanhoDoFragmento = Math.Min(pacote.Arquivo.TamanhoDoArquivo - pacote.Arquivo.TamanhoTotalTrafegado, _cliente.Configuracao.TamanhoDoPacote);
                        byte[] fragmentoDoArquivo = new byte[tamanhoDoFragmento];

                        // The declared size is what Read returned; the receiver compares it with
                        // the content length.
                        pacote.Arquivo.TamanhoDoFragmento = _arquivoEmTrafego.Arquivo.Read(fragmentoDoArquivo, 0, fragmentoDoArquivo.Length);
                        pacote.Arquivo.Conteudo = fragmentoDoArquivo;
                        //aguarda confirmacao de envio de comando ReceberFragmento
                        this.EnviarSolicitacao(new PacoteEnvioArquivo(ProtocoloEnvioArquivo.ReceberFragmento, pacote.Arquivo));
                    }
                }
            }
            catch (Exception erro)
            {
                this.NotificarErro(erro);
            }
        }

        /// <summary>
        /// Receiver side: the announced descriptor becomes the current transfer, and any stale
        /// temporary file is removed before the first fragment is requested.
        /// </summary>
        private void PrepararRecebimento(PacoteEnvioArquivo pacote)
        {
            try
            {
                _ultimaSolicitacao = null;
                _arquivoEmTrafego = pacote.Arquivo;
                _arquivoEmTrafego.TamanhoTotalTrafegado = 0;

                if (File.Exists(_arquivoEmTrafego.ObterNomeTemporario()))
                {
                    File.Delete(_arquivoEmTrafego.ObterNomeTemporario());
                }

                _arquivoEmTrafego.Arquivo = new FileStream(_arquivoEmTrafego.ObterNomeTemporario(), FileMode.Create);

                //Evita erro na transmissão de arquivo considerado vazio: sem fragmentos, já finaliza
                if (_arquivoEmTrafego.TamanhoDoArquivo > 0)
                {
                    this.EnviarSolicitacao(new PacoteEnvioArquivo(ProtocoloEnvioArquivo.EnviarFragmento, _arquivoEmTrafego));
                }
                else
                {
                    this.FinalizarRecebimento(pacote);
                }
            }
            catch (Exception erro)
            {
                this.NotificarErro(erro);
            }
        }
        #endregion

        #region Enviar Arquivo
        /// <summary>
        /// Files larger than int.MaxValue bytes make Convert.ToInt32 throw OverflowException. Any
        /// exception here reaches the caller directly, so EnviarArquivo exits without waiting. Also
        /// resets the resend delay to 100 ms.
        /// </summary>
        private void EnviarArquivoAsync(string nomeDoArquivo)
        {
            _nomeDoArquivo = nomeDoArquivo;
            this.DefinirValoresPadroes();
            _arquivoEmTrafego = new IdentificacaoDoArquivo();
            // Only the bare name travels; the receiver rejects names with directory parts.
            _arquivoEmTrafego.Nome = Path.GetFileName(nomeDoArquivo);
            _arquivoEmTrafego.TamanhoDoArquivo = Convert.ToInt32(new FileInfo(nomeDoArquivo).Length);
            _arquivoEmTrafego.Hash = HashMD5.ObterHashDoArquivo(nomeDoArquivo);
            _arquivoEmTrafego.Arquivo = new FileStream(nomeDoArquivo, FileMode.Open,FileAccess.Read);

            this.EnviarSolicitacao(new PacoteEnvioArquivo(ProtocoloEnvioArquivo.PrepararRecebimento, _arquivoEmTrafego));
        }

        /// <summary>
        /// Blocks until the receiver confirms, an error is signalled or the processor is disposed.
        /// Calling it from the client's reading thread would block the thread that signals
        /// completion.
        /// </summary>
        public void EnviarArquivo(string nomeDoArquivo)
        {
            _envioArquivoManualResetEvent.Reset();
            _erroEnvio = null;
            this.EnviarArquivoAsync(nomeDoArquivo);
            _envioArquivoManualResetEvent.WaitOne();

            if (_erroEnvio != null)
                throw new IOException("Arquivo não enviado: " + _erroEnvio.Message, _erroEnvio);
        }
        #endregion

        private void DefinirValoresPadroes()
        {
            _tempoEspera = 100;
        }

        #region Propriedades
        /// <summary>
        /// Source of requested files and destination of received ones; defaults to the current
        /// directory at construction.
        /// </summary>
        public string DiretorioDeArquivos { get; set; }
        #endregion

        /// <summary>
        /// Cliente.Iniciar calls this after starting the reading thread; this processor does
        /// nothing here.
        /// </summary>
        public void AguardarProcessamento()
        {
        }

        #region Solicitar Arquivo
        /// <summary>
        /// Created for each SolicitarArquivo call and set back to null when it returns.
        /// </summary>
        ManualResetEvent _solicitarArquivoManualResetEvent;

        private int _tempoEspera = 100;

        /// <summary>
        /// Requester side: sends only the bare file name and blocks until the file is received with
        /// a matching hash, an error is signalled or Dispose runs. The same reading-thread
        /// restriction applies as for EnviarArquivo.
        /// </summary>
        public void SolicitarArquivo(string arquivo)
        {
            try
            {
                _solicitarArquivoManualResetEvent = new ManualResetEvent(false);
                _erroEnvio = null;

                this.EnviarSolicitacao(new PacoteEnvioArquivo(ProtocoloEnvioArquivo.SolicitarEnvioDeArquivo, new IdentificacaoDoArquivo() { Nome = Path.GetFileName(arquivo) }));
                _solicitarArquivoManualResetEvent.WaitOne();

                if (_erroEnvio != null)
                    throw new IOException("Arquivo não recebido: " + _erroEnvio.Message, _erroEnvio);
            }
            finally
            {
                _solicitarArquivoManualResetEvent = null;
            }
        }
        #endregion

        /// <summary>
        /// Called by Cliente when its reading loop ends and again from Cliente.Dispose. It closes
        /// any open transfer stream, and every caller still waiting wakes and throws.
        /// </summary>
        public void Dispose()
        {
            if (_arquivoEmTrafego != null && _arquivoEmTrafego.Arquivo != null)
            {
                _arquivoEmTrafego.Arquivo.Close();
                _arquivoEmTrafego.Arquivo.Dispose();
            }

            //Quem ainda aguarda o envio não recebe mais resposta
            if (_erroEnvio == null)
            {
                _erroEnvio = new IOException("A conexão foi encerrada antes do fim do envio do arquivo.");
            }

            if (_solicitarArquivoManualResetEvent != null)
            {
                _solicitarArquivoManualResetEvent.Set();
            }

            if (_envioArquivoManualResetEvent != null)
            {
                _envioArquivoManualResetEvent.Set();
            }

            GC.SuppressFinalize(this);
        }
    }
}
