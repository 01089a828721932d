/*
 * Wraps a connected TcpClient. A background thread polls the socket, gathers whatever bytes are
 * available into one message, and either hands it synchronously to an attached
 * IProcessadorDeMensagens or posts a MensagemRecebida event through the AsyncOperation captured in
 * Iniciar. Sending and the start of reading both block on _sincronizacaoConcluida. That gate opens
 * when ConexaoNotificada or Desconectar runs, and at construction unless the caller asked to wait.
 * When the reading loop ends for any reason it disposes the processor and posts Desconectado at
 * most once; Dispose stops the loop, closes the socket and disposes the processor.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.ComponentModel;
using System.Net;
using ZalteVex.Definicoes;
using System.IO;

namespace ZalteVex.Comunicacao
{
    public class Cliente:IDisposable
    {
        /// <summary>
        /// Set by derived classes. When non-null it receives every incoming message on the reading
        /// thread instead of the MensagemRecebida event, and it is disposed when reading ends.
        /// </summary>
        protected IProcessadorDeMensagens _processador;
        /// <summary>
        /// Created in Iniciar from the caller's synchronization context. Both events are posted
        /// through it, so handlers run there rather than on the reading thread, and it must exist
        /// before any message or disconnection is raised.
        /// </summary>
        private AsyncOperation _operacoes;
        private SendOrPostCallback _metodoClienteDesconectado;
        private SendOrPostCallback _metodoMensagemRecebida;
        /// <summary>
        /// Set once by the reading loop's finally block, so FinalizarMonitoramentoDeLeitura can
        /// wait for the loop to finish.
        /// </summary>
        private ManualResetEvent _threadLeituraFinalizada = new ManualResetEvent(false);
        /// <summary>
        /// Gate that holds back Enviar and the reading loop until the connection is notified.
        /// Desconectar also opens it, so blocked callers continue.
        /// </summary>
        private ManualResetEvent _sincronizacaoConcluida = new ManualResetEvent(false);

        #region Construtores

        /// <summary>
        /// With aguardarNotificacaoConectado true, nothing can be sent or read until
        /// ConexaoNotificada is called.
        /// </summary>
        internal Cliente(TcpClient cliente, bool aguardarNotificacaoConectado)
        {
            ExecutarDefinicoesIniciais(cliente);

            if (!aguardarNotificacaoConectado)
            {
                ConexaoNotificada();
            }
        }

        public Cliente(TcpClient cliente)
            : this(cliente, false)
        {

        }

        private void ExecutarDefinicoesIniciais(TcpClient cliente)
        {
            DefinirTcpClient(cliente);
            // Points at the shared default instance, so changing its properties affects every
            // client using it. The buffer sizes are computed once here: with the default
            // 102400-byte packet, both become 102400 + 10240 = 112640 bytes.
            Configuracao = ConfiguracaoEnvio.ConfiguracaoPadrao;
            _tcpCliente.ReceiveBufferSize = Configuracao.TamanhoDoPacote + (1024 * 10);
            _tcpCliente.SendBufferSize = _tcpCliente.ReceiveBufferSize;
            _metodoClienteDesconectado = new SendOrPostCallback(ClienteDesconectado);
            _metodoMensagemRecebida = new SendOrPostCallback(DoMensagemRecebida);
        }

        private void DefinirTcpClient(TcpClient cliente)
        {
            _tcpCliente = cliente;
            // The client must already be connected, since its remote endpoint is read right away.
            IPEndPoint enderecoEPorta = (IPEndPoint)_tcpCliente.Client.RemoteEndPoint;
            _endereco = enderecoEPorta.Address.ToString();
            _porta = enderecoEPorta.Port;
            IPHostEntry host = null;

            // Reverse-lookup failures are swallowed, and Nome is then empty.
            try
            {
                host = Dns.GetHostByAddress(_endereco);
            }
            catch
            {
            }

            _nome = host == null ? string.Empty : host.HostName;
        }

        #endregion

        #region Eventos assincronos

        private void NotificarMensagemRecebida(MensagemRecebidaEventArgs mensagem)
        {
            // Handled by DoMensagemRecebida on the captured context.
            _operacoes.Post(_metodoMensagemRecebida, mensagem);
        }

        private void DoMensagemRecebida(Object obj)
        {
            OnMensagemRecebida((MensagemRecebidaEventArgs)obj);
        }

        private void OnMensagemRecebida(MensagemRecebidaEventArgs mensagem)
        {
            if (MensagemRecebida != null)
                MensagemRecebida(this, mensagem);
        }
       
        #endregion
        #region IO

        public void Enviar(string texto)
        {
            Enviar(System.Text.Encoding.UTF8.GetBytes(texto));
        }

        public void Enviar(byte[] buffer)
        {
            try
            {
                // Blocks until the connection is notified or Desconectar runs.
                _sincronizacaoConcluida.WaitOne();
                NetworkStream stm = this.TcpCliente.GetStream();

                if (stm.CanWrite)
                {
                    // Serializes writers on the same stream so concurrent sends do not interleave
                    // their bytes.
                    lock (stm)
                    {
                        stm.Write(buffer, 0, buffer.Length);
                        // Kept for ReenviarUltimaMensagem, which writes the same array again.
                        _ultimaMensagemEnviada = buffer;
                    }
                }
            }
            catch (Exception erro)
            {
                // Every failure, including a closed socket, reaches the caller as an IOException
                // with the cause as its inner exception.
                throw new IOException("Mensagem não enviada.", erro);
            }
        }

        /// <summary>
        /// Guards DoClienteDesconectado so Desconectado is posted at most once.
        /// </summary>
        private bool _desconexaoNotificada;
        /// <summary>
        /// Checked by the reading loop on each pass; once it is set, the loop exits.
        /// </summary>
        private bool _desconexaoSolicitada;

        /// <summary>
        /// Returns false without sending when the loop is not running or nothing has been sent yet.
        /// Otherwise it resends and returns true, or throws the IOException from Enviar.
        /// </summary>
        public bool ReenviarUltimaMensagem()
        {
            bool sucesso = false;

            if (_emExecucao && _ultimaMensagemEnviada != null)
            {
                this.Enviar(_ultimaMensagemEnviada);
                sucesso = true;
            }

            return sucesso;
        }

        /// <summary>
        /// EmExecucao is set by the new thread itself, not here. AguardarProcessamento then runs on
        /// the caller's thread.
        /// </summary>
        public void Iniciar()
        {
            if (!_emExecucao)
            {
                _operacoes = AsyncOperationManager.CreateOperation(null);
                _threadMonitoramento = new Thread(IniciarMonitoramento);
                _threadMonitoramento.Start(_tcpCliente);

                if (_processador != null)
                {
                    _processador.AguardarProcessamento();
                }
            }
        }

        /// <summary>
        /// Runs on the monitoring thread until the socket disconnects, a close is requested or an
        /// exception occurs. It waits on the same gate as Enviar before touching the stream.
        /// </summary>
        private void IniciarMonitoramento(object obj)
        {
            _emExecucao = true;
            _sincronizacaoConcluida.WaitOne();
            // Stays null when the loop ends by disconnection, a close request or a thread abort;
            // only other exceptions reach Desconectado.
            Exception erroFinalizacao = null;
            TcpClient cliente = (TcpClient)obj;

            try
            {
                NetworkStream stm = cliente.GetStream();

                // Zero or a negative value keeps the stream's default read timeout, in
                // milliseconds.
                if (TimeOutLeitura > 0)
                {
                    stm.ReadTimeout = TimeOutLeitura;
                }

                while (cliente.Connected && !_desconexaoSolicitada)
                {
                    // Drains everything currently available into one MemoryStream, so one message
                    // is whatever arrived before the stream ran dry. Nothing here splits or joins
                    // messages by length.
                    if ((cliente.ReceiveBufferSize > 0) && (stm.CanRead && stm.DataAvailable))
                    {
                        MemoryStream memoriaDeLeitura = new MemoryStream();

                        while (stm.DataAvailable)
                        {
                            byte[] buffer = new byte[cliente.ReceiveBufferSize];
                            int bytesLidos = stm.Read(buffer, 0, buffer.Length);
                            memoriaDeLeitura.Write(buffer, 0, bytesLidos);
                        }

                        ProcessarMensagem(memoriaDeLeitura);
                    }
                    //Teste de desconexão
                    if (cliente.Client.Poll(100, SelectMode.SelectRead) && (cliente.Client.Available == 0))
                    {
                        // Reached when Poll reports the socket readable yet no bytes are
                        // available, the usual sign that the peer closed the connection.
                        this.Desconectar();
                        break;
                    }

                    // Each pass costs about 50 ms plus the 100-microsecond poll.
                    System.Threading.Thread.Sleep(50);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception erro)
            {
                erroFinalizacao = erro;
            }
            finally
            {
                _emExecucao = false;
                _threadLeituraFinalizada.Set();

                //Sem leitura não chega mais resposta: libera quem aguarda o processador
                if (_processador != null)
                {
                    _processador.Dispose();
                }

                // Posted through _operacoes, so Iniciar must have run. Every exit path of the loop
                // reaches this.
                DoClienteDesconectado(erroFinalizacao);
            }
        }

        private void DoClienteDesconectado(Exception erroFinalizacao)
        {
            if (!_desconexaoNotificada)
            {
                ClienteDesconectadoEventArgs args = new ClienteDesconectadoEventArgs(this, erroFinalizacao);
                _operacoes.Post(_metodoClienteDesconectado, args);
                _desconexaoNotificada = true;               
            }
        }

        /// <summary>
        /// Errors while closing are ignored, so it can be called repeatedly. Opening the gate lets
        /// a thread blocked in Enviar or at the loop start continue against the closed socket.
        /// Desconectado is raised later by the reading loop, not here.
        /// </summary>
        public void Desconectar()
        {            
            try
            {
                _desconexaoSolicitada = true;
                _emExecucao = false;
                _sincronizacaoConcluida.Set();
                _tcpCliente.Client.Close();
                _tcpCliente.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Blocks until the loop's finally block runs. Called from the reading thread itself, it
        /// would wait forever.
        /// </summary>
        private void FinalizarMonitoramentoDeLeitura()
        {
            if (_threadMonitoramento != null && _threadMonitoramento.IsAlive)
            {
                _desconexaoSolicitada = true;
                _sincronizacaoConcluida.Set();
                _threadLeituraFinalizada.WaitOne();
            }
        }

        /// <summary>
        /// Copies the gathered bytes into an array of exactly their length.
        /// </summary>
        private void ProcessarMensagem(MemoryStream mensagem)
        {
            mensagem.Seek(0, SeekOrigin.Begin);
            byte[] buffer = new byte[mensagem.Length];
            mensagem.Read(buffer, 0, buffer.Length);
            this.ProcessarMensagem(buffer);
        }

        /// <summary>
        /// With a processor, the message is handled synchronously on the reading thread, so reading
        /// pauses until it returns.
        /// </summary>
        private void ProcessarMensagem(byte[] mensagem)
        {
            MensagemRecebidaEventArgs args = new MensagemRecebidaEventArgs(this, mensagem);

            if (_processador != null)
            {
                _processador.ProcessarMensagem(args);
            }
            else
            {
                this.NotificarMensagemRecebida(args);
            }
        }

        private void ProcessarSincronizacao(byte[] mensagem)
        {
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Set in the constructor to the shared default instance.
        /// </summary>
        public ConfiguracaoEnvio Configuracao { get; set; }

        public TcpClient TcpCliente
        {
            get { return _tcpCliente; }
        }

        public int Porta
        {
            get { return _porta; }
        }

        public string Endereco
        {
            get { return _endereco; }
        }

        public int ID { get; internal set; }

        public string Nome
        {
            get { return _nome; }
        }

        private bool _emExecucao;
        private byte[] _ultimaMensagemEnviada;

        /// <summary>
        /// True once the monitoring thread starts; false when it ends or Desconectar runs.
        /// </summary>
        public bool EmExecucao
        {
            get { return _emExecucao; }
        }

        /// <summary>
        /// Applied to the stream only when the monitoring thread starts.
        /// </summary>
        public int TimeOutLeitura { get; set; }

        #endregion

        #region Variáveis
        private Thread _threadMonitoramento;
        private TcpClient _tcpCliente;
        private int _porta;
        private string _endereco;
        private string _nome;
        #endregion

        #region Eventos

        public event ClienteDesconectadoEventHandler Desconectado;
        public event MensagemRecebidaEventHandler MensagemRecebida;

        #endregion

        #region Finalizadores

        /// <summary>
        /// Stops the reading loop first so its finally block runs before the socket is closed. The
        /// processor may therefore be disposed both there and here.
        /// </summary>
        public void Dispose()
        {
            FinalizarMonitoramentoDeLeitura();
            Desconectar();

            if (_processador != null)
            {
                _processador.Dispose();
            }

            GC.SuppressFinalize(this);
        }
        #endregion

        #region Sincronizacao

        /// <summary>
        /// Posted callback for Desconectado; runs on the context captured in Iniciar.
        /// </summary>
        private void ClienteDesconectado(object obj)
        {
            if (Desconectado != null)
                Desconectado(this, (ClienteDesconectadoEventArgs)obj);
        }

        /// <summary>
        /// Opens the gate for clients built to wait for notification; later calls have no further
        /// effect.
        /// </summary>
        internal void ConexaoNotificada()
        {
            _sincronizacaoConcluida.Set();
        }

        #endregion
    }
}
