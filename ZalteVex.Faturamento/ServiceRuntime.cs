/*
 * Runs billing as a lazily created singleton. At construction it registers a schema builder with
 * the package processor based on the configured server type. Activation checks the database
 * version and, for JSON reception, a RabbitMQ connection, then switches on either the queue
 * processor or the package processor. Commands arrive as integer text lines over a named pipe
 * served by the nested controller's thread and map to activate, deactivate or close. Packages can
 * also be handed to a separate AppDomain or child process of this same executable, keyed by a
 * unique id. The status and message sinks are optional and are used only when set.
 */
using ZalteVex.Definicoes.Servidor;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Integracao;
using ZalteVex.Integracao.ArquivoXML_PC;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.SincronizacaoRemota;
using ZalteVex.Utilidades;
using RabbitMQ.Client;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Timers;

namespace ZalteVex.Faturamento
{
    /// <summary>
    /// Implements both processor callback interfaces. Activation assigns this object to the active
    /// processor's onChange, so its status changes route to onChangeAtivo.
    /// </summary>
    public class ServiceRuntime : IProcessadorDeFila,IProcessadorDePacote
    {
        private IServiceRuntimeStatus serviceRuntimeStatus;
        private IServiceRuntimeMensagens serviceRuntimeMensagens;
        private bool reiniciar = false;
        /// <summary>
        /// Holds the shared instance. Finalizar clears it, so the next getInstance call builds a
        /// new one, and ValidarConexao reassigns it to the current object.
        /// </summary>
        private static ServiceRuntime _instancia;
        /// <summary>
        /// Holds a configuration snapshot. ValidarConexao reloads it, so ValidarDependencias, which
        /// runs first, reads the value loaded earlier.
        /// </summary>
        private Registro _registro;
        /// <summary>
        /// Holds the thread that runs the remote sync server. It is created only for
        /// Compatibilidade servers, and FinalizaServidorSincroRemota checks it.
        /// </summary>
        private Thread thrdServSincro;
        private ConnectionFactory factory;
        /// <summary>
        /// This connection is opened during validation only when JSON reception is enabled.
        /// </summary>
        private IConnection connection;

        public static bool IniciarFaturamento { get; set; } = false;

        /// <summary>
        /// Forwards activity changes to the status sink if one is set. With StatusService attached,
        /// a false value throws back into whichever caller raised the change.
        /// </summary>
        public void onChangeAtivo(bool newValue)
        {
            if (serviceRuntimeStatus != null)
            {
                serviceRuntimeStatus.onChangeStatus(newValue);
            }
        }

        /// <summary>
        /// Replaces any earlier status sink and returns the same instance, so calls can be chained
        /// before Iniciar.
        /// </summary>
        public ServiceRuntime addServiceRuntimeStatus(IServiceRuntimeStatus serviceRuntimeStatus)
        {
            this.serviceRuntimeStatus = serviceRuntimeStatus;
            return this;
        }

        public ServiceRuntime addServiceRuntimeMensagens(IServiceRuntimeMensagens serviceRuntimeMensagens)
        {
            this.serviceRuntimeMensagens = serviceRuntimeMensagens;
            return this;
        }

        /// <summary>
        /// The first call creates the instance, which runs the server-type registration in the
        /// private constructor.
        /// </summary>
        public static ServiceRuntime getInstance()
        {
            if (_instancia == null)
            {
                _instancia = new ServiceRuntime();
            }
            return _instancia;
        }

        /// <summary>
        /// The steps run in this order: hook up external processing, activate billing, subscribe to
        /// commands and start the pipe thread, then start the sync server.
        /// </summary>
        public void Iniciar()
        {
            // For any processing type other than Thread, packages are raised through
            // ProcessarExternamente for out-of-process handling, and the remote queue is started.
            if (_registro.Faturamento.TipoDeProcessamento != TipoDeProcessamento.Thread)
            {
                ProcessadorDePacotes.Instancia.ProcessarExternamente += Instancia_ProcessarExternamente;
                ZalteVex.Integracao.ProcessadorRemoto.IniciarEnfileirador();
            }


            AtivarFaturamento();
            ControladorDeComandos.Instancia.MensagemRecebida += Instancia_MensagemRecebida;
            ControladorDeComandos.Instancia.Iniciar();
            IniciaServidorSincroRemota();
        }

        /// <summary>
        /// Deactivates billing and drops the singleton. Any later getInstance call then constructs
        /// and registers everything again.
        /// </summary>
        public static void Finalizar()
        {
            if (_instancia != null)
            {
                _instancia.DesativarFaturamento();
                _instancia = null;
            }
        }

        private ServiceRuntime()
        {
            _registro = Registro.GetInstance();

            // Compatibilidade and ServidorUnico use the directory monitor as the builder, and
            // Integracao loads one from a configured DLL. Any other server type registers no
            // builder.
            switch (_registro.TipoDeServidor)
            {
                case TipoDeServidor.Compatibilidade:
                case TipoDeServidor.ServidorUnico:
                    ProcessadorDePacotes.Instancia.RegistrarFabricador(MonitoramentoDiretorio.Instancia);
                    break;
                case TipoDeServidor.Integracao:
                    ProcessadorDePacotes.Instancia.RegistrarFabricador(ObterProcessadorDePacotesDaIntegracao());
                    break;
            }

            // A restart request from the package processor closes the runtime through
            // FecharFaturamento.
            ProcessadorDePacotes.Instancia.Reiniciar += Processador_Instancia_Reiniciar;
        }

        private void Processador_Instancia_Reiniciar(object sender, EventArgs e)
        {
            FecharFaturamento();
        }

        private void Instancia_MensagemRecebida(object sender, EventArgs e)
        {
            // The pipe controller passes the received line as sender, so the command text arrives
            // here as an object.
            ProcessarComando(sender);
        }

        /// <summary>
        /// Runs synchronously. It stores the package under a unique key, runs this executable with
        /// /faturarremotamente=key and waits for it to finish. It then gives the package the
        /// inconsistencies recorded under that key and deletes the entry. A processing type other
        /// than AppDomain or Aplicacao launches nothing, but the package is still given the stored
        /// inconsistencies.
        /// </summary>
        private void Instancia_ProcessarExternamente(object obj)
        {
            PacoteParaProcessamento pacote = (PacoteParaProcessamento)obj;

            string chaveUnica = ProcessadorRemoto.Instancia.IncluirPacoteParaProcessamentoRemoto(pacote);

            string parametro = $"/faturarremotamente={chaveUnica}";

            switch (_registro.Faturamento.TipoDeProcessamento)
            {
                case TipoDeProcessamento.AppDomain:
                    ExecutarPorAppDomain(parametro);
                    break;
                case TipoDeProcessamento.Aplicacao:
                    ExecutarPorAplicacao(parametro);
                    break;
            }

            pacote.EsquemaProcessado(ProcessadorRemoto.Instancia.ObterInconsistencias(chaveUnica));

            ProcessadorRemoto.Instancia.RemoverPacoteProcessado(chaveUnica);

            GC.Collect();
        }

        /// <summary>
        /// Creates a new AppDomain whose ApplicationBase is the process's current directory rather
        /// than the assembly's folder, so dependencies resolve from there. It runs this assembly's
        /// entry point with the parameter and unloads the domain once ExecuteAssembly returns.
        /// </summary>
        private static void ExecutarPorAppDomain(string parametro)
        {
            AppDomainSetup apd = new AppDomainSetup();
            apd.ApplicationBase = Directory.GetCurrentDirectory();
            AppDomain appDomain = AppDomain.CreateDomain("ControladorInicio", AppDomain.CurrentDomain.Evidence, apd);
            appDomain.ExecuteAssembly(typeof(ServiceRuntime).Assembly.ManifestModule.FullyQualifiedName, AppDomain.CurrentDomain.Evidence, new[] { parametro });
            AppDomain.Unload(appDomain);
        }

        /// <summary>
        /// Starts this assembly's file as a new process with the parameter and blocks until that
        /// process exits.
        /// </summary>
        private static void ExecutarPorAplicacao(string parametro)
        {
            Process processo = Process.Start(new ProcessStartInfo(typeof(ServiceRuntime).Assembly.ManifestModule.FullyQualifiedName, parametro));
            processo.WaitForExit();
        }

        /// <summary>
        /// Loads the configured DLL by path and resolves the configured class by its full name. It
        /// then invokes the first public constructor that reflection returns, with no arguments. If
        /// the type is not found, type is null and the call throws here.
        /// </summary>
        private IFabricadorDeEsquema ObterProcessadorDePacotesDaIntegracao()
        {
            Assembly loadedAssembly = Assembly.LoadFile(_registro.Faturamento.DllIntegracao);
            Type type = loadedAssembly.GetType(_registro.Faturamento.ClasseDoProcessador);

            return (IFabricadorDeEsquema)type.GetConstructors()[0].Invoke(null);
        }


        /// <summary>
        /// Inicia serv de sincro remota se for servidr de arquivo
        /// </summary>
        private void IniciaServidorSincroRemota()
        {
            //só inicia se for servidor híbrido
            if (_registro.TipoDeServidor == TipoDeServidor.Compatibilidade)
            {
                // The server runs on its own thread, so Iniciar returns while the server keeps
                // running.
                thrdServSincro = new Thread(new ThreadStart(ServidorSincroRemota.IniciarServSincroRemota));
                thrdServSincro.Start();
            }
        }
        /// <summary>
        /// finaliza serv de sincro remota se for servidr de arquivo
        /// </summary>
        private void FinalizaServidorSincroRemota()
        {
            //só finaliza se for servidor híbrido
            if (_registro.TipoDeServidor == TipoDeServidor.Compatibilidade && thrdServSincro != null && thrdServSincro.IsAlive)
            {
                try
                {
                    // Fechar is set before the throwaway connection to local port 2081 is made, so
                    // whatever accepts that connection can already see the close flag.
                    ServidorSincroRemota.Fechar = true;
                    TcpClient cliente = new TcpClient("localhost", 2081);
                    cliente.Close();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }


        /// <summary>
        /// Parses the command as an integer. Input that is not numeric throws out of the event
        /// handler, and the pipe loop swallows that exception, which discards the rest of that
        /// client's lines. Any value other than the three Registro codes is ignored.
        /// </summary>
        public void ProcessarComando(object comando)
        {
            int mensagem = Convert.ToInt32(comando);

            if (mensagem == Registro.WM_ATIVAR)
            {
                AtivarFaturamento();
            }
            else if (mensagem == Registro.WM_DESATIVAR)
            {
                DesativarFaturamento();
            }
            else if (mensagem == Registro.WM_FECHAR)
            {
                FecharFaturamento();
            }
        }

        /// <summary>
        /// Returns without activating when either check fails, and those checks send their own
        /// messages. Otherwise it enables the queue processor for JSON reception or the package
        /// processor otherwise. The activation message is sent only if that processor was inactive
        /// before.
        /// </summary>
        public void AtivarFaturamento()
        {
            if (!ValidarDependencias())
            {
                return;
            }

            if (!ValidarConexao())
            {
                return;
            }
            if (_registro.Faturamento.RecepcaoJson)
            {
                LogDebug.Ativo = _registro.Faturamento.MonitorarLog;
                // For the queue, onChange is assigned on every call, even when the queue is
                // already active.
                ProcessadorDeFila.Instancia.onChange = this;

                if (!ProcessadorDeFila.Instancia.Ativo)
                {
                    LogDebug.Ativo = _registro.Faturamento.MonitorarLog;
                    ProcessadorDeFila.Instancia.Ativo = true;

                    if (serviceRuntimeMensagens != null)
                    {
                        serviceRuntimeMensagens.onSendMessage("O faturamento está ativado!");
                    }
                }
            }
            else
            {
                if (!ProcessadorDePacotes.Instancia.Ativo)
                {
                    LogDebug.Ativo = _registro.Faturamento.MonitorarLog;
                    ProcessadorDePacotes.Instancia.onChange = this;

                    ProcessadorDePacotes.Instancia.Ativo = true;

                    if (serviceRuntimeMensagens != null)
                    {
                        serviceRuntimeMensagens.onSendMessage("O faturamento está ativado!");
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the configuration. When JSON reception is enabled, it builds a RabbitMQ factory
        /// from the trimmed queue settings and opens a connection as a reachability test. A failed
        /// connect sends a message and returns false. A null setting or a non-numeric PortaFila
        /// throws inside the initializer, before the try, so that error is not caught here.
        /// </summary>
        private bool ValidarConexao()
        {
            _registro = Registro.GetInstance();
            if (_registro.Faturamento.RecepcaoJson)
            {
                _instancia = this;
                factory = new ConnectionFactory()
                {
                    HostName = _registro.Faturamento.EnderecoFila.Trim(),
                    UserName = _registro.Faturamento.UsuarioFila.Trim(),
                    Password = _registro.Faturamento.SenhaFila.Trim(),
                    Port = Convert.ToInt32(_registro.Faturamento.PortaFila)
                };

                try
                {
                    connection = factory.CreateConnection();
                }
                catch (Exception)
                {
                    if (serviceRuntimeMensagens != null)
                    {
                        serviceRuntimeMensagens.onSendMessage("O faturamento não está ativado, informações de conexão com RabbitMQ incorretas!");
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Inside a transaction, reads the PCSIS300 option 13 version row and accepts it when it is
        /// at or above the minimum for its major and minor line. Otherwise it sends a message
        /// naming the required version and returns false. Any exception, such as a missing row
        /// (null from FirstOrDefault) or a malformed version string, is caught and yields false
        /// with no message.
        /// </summary>
        private bool ValidarDependencias()
        {
            PCVERSAOBD pcversaobd;
            string versaoValida;
            using (IPersistencia pers = PersistenciaOracle.NovaInstancia(_registro.BancoDeDados.ObterStringDeConexao()))
            {
                try
                {
                    pers.IniciarTransacao();
                    pcversaobd = pers.CarregarLista<PCVERSAOBD>(new PCVERSAOBD(), ped => ped.Rotina.Contains("PCSIS300.PC") && ped.Opcao == 13).FirstOrDefault();

                    var versao = Convert.ToDecimal(pcversaobd.Versao.Trim().Replace(".", ""));
                    var liberacao = pcversaobd.Versao.Substring(3,2);

                    versaoValida = "";

                    var partesDaVersao = pcversaobd.Versao.Trim().Split('.');

                    if(Convert.ToDecimal(partesDaVersao[0]) > 29)
                    {
                        return true;
                    }

                    if (Convert.ToDecimal(partesDaVersao[0]) == 29)
                    {
                        switch (Convert.ToInt32(partesDaVersao[1]))
                        {
                            case 0:
                                if ((Convert.ToDecimal(partesDaVersao[2]) == 140 && Convert.ToDecimal(partesDaVersao[3]) >= 5) || (Convert.ToDecimal(partesDaVersao[2]) > 140))
                                {
                                    return true;
                                }

                                versaoValida = "29.00.140.05";
                                
                                break;
                            case 6:
                                if ((Convert.ToDecimal(partesDaVersao[2]) == 08 && Convert.ToDecimal(partesDaVersao[3]) >= 4) || (Convert.ToDecimal(partesDaVersao[2]) > 08))
                                {
                                    return true;
                                }
                                
                                versaoValida = "29.06.08.04";
                                
                                break;
                            case 7:
                                // Any third part above 0 is accepted, for example 29.07.01.00.
                                // With a third part of 0, the fourth part must be at least 106.
                                if ((Convert.ToDecimal(partesDaVersao[2]) == 0 && Convert.ToDecimal(partesDaVersao[3]) >= 106) || (Convert.ToDecimal(partesDaVersao[2]) > 0))
                                {
                                    return true;
                                }

                                versaoValida = "29.07.00.106";
                                
                                break;
                            default:
                                versaoValida = "29.00.140.05 ou 29.06.08.04 ou 30.00.00.00";
                                
                                break;
                        }
                    }
                    else
                    {
                        // This branch is reached only when the major version is below 29, for
                        // example 28.
                        versaoValida = "29.00.140.05 ou 29.06.08.04 ou 29.07.00.106";
                    }

                    if (serviceRuntimeMensagens != null)
                    {
                        serviceRuntimeMensagens.onSendMessage($"Atualizar Rotina PCSIS300 Versão igual ou superior a {versaoValida} e executar a função FERRAMENTAS !");
                    }

                    return false;
                }
                catch (System.Exception)
                {
                    pers.CancelarTransacao();
                    return false;
                }
                finally
                {
                    // The finally block runs after every return and after the catch, so
                    // FinalizarTransacao also follows CancelarTransacao when something fails.
                    pers.FinalizarTransacao();
                }
            }
        }

        /// <summary>
        /// Switches off whichever processors are active, but only when the call does not come from
        /// the Windows service path.
        /// </summary>
        public void DesativarFaturamento(bool isWindowsService = false)
        {
            if (!isWindowsService)
            {
                if (ProcessadorDePacotes.Instancia.Ativo)
                {
                    ProcessadorDePacotes.Instancia.Ativo = false;
                }

                if (ProcessadorDeFila.Instancia.Ativo)
                {
                    ProcessadorDeFila.Instancia.Ativo = false;
                }
            }
         }

        /// <summary>
        /// Stops the command pipe, deactivates billing and drops the singleton, then signals the
        /// sync server to close.
        /// </summary>
        public void FecharFaturamento()
        {
            reiniciar = false;
            ControladorDeComandos.Instancia.Finalizar();
            Finalizar();
            FinalizaServidorSincroRemota();

            if (reiniciar)
            {
                Thread.Sleep(1000 * 60);
            }
        }

        /// <summary>
        /// Toggles trace mode on the package processor only, not on the queue processor.
        /// </summary>
        public void AlterarModoTrace()
        {
            ProcessadorDePacotes.Instancia.ModoDeTraceAtivo = !ProcessadorDePacotes.Instancia.ModoDeTraceAtivo;
        }

        /// <summary>
        /// Serves commands over the named pipe FaturamentoVarejo. A single background thread
        /// accepts one client at a time and raises MensagemRecebida for each line it reads.
        /// </summary>
        public class ControladorDeComandos
        {
            /// <summary>
            /// This instance outlives the outer ServiceRuntime instance, because the outer
            /// Finalizar does not clear it.
            /// </summary>
            private static ControladorDeComandos _instancia;
            private Thread _threadProcessamento;
            /// <summary>
            /// Starts as true, and the thread sets it to false when it begins running. Setting it
            /// to true ends the accept loop once the current connection finishes.
            /// </summary>
            private bool _processamentoFinalizado = true;

            private ControladorDeComandos()
            {
            }

            /// <summary>
            /// obtem ou nova instancia da classe ControladorDeComandos.
            /// Singleton
            /// </summary>
            public static ControladorDeComandos Instancia
            {
                get
                {
                    if (_instancia == null)
                    {
                        _instancia = new ControladorDeComandos();
                    }

                    return _instancia;
                }
            }

            /// <summary>
            /// Fica aguardando algum processo se conectar
            /// apt mandar as mensagens
            /// </summary>
            public void Processamento()  // the thread function
            {
                _processamentoFinalizado = false;
                try
                {
                    while (!_processamentoFinalizado)
                    {
                        try
                        {

                            // Each pass creates a fresh server pipe and blocks until a client
                            // connects. An exception during one connection is swallowed, and the
                            // loop then opens a new pipe.
                            using (NamedPipeServerStream pipeIPC = new NamedPipeServerStream("FaturamentoVarejo"))
                            {
                                pipeIPC.WaitForConnection();

                                // A connection made only to release WaitForConnection is dropped
                                // without being read once the flag is set.
                                if (!_processamentoFinalizado)
                                {
                                    using (StreamReader reader = new StreamReader(pipeIPC))
                                    {
                                        string mensagem;
                                        // Reads lines until the client closes its end, and treats
                                        // each line as one command.
                                        while ((mensagem = reader.ReadLine()) != null)
                                        {
                                            DoMensagemRecebida(mensagem);
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            public event EventHandler MensagemRecebida;

            private void DoMensagemRecebida(string mensagem)
            {
                // Passes the line as sender with null arguments, which is how the outer runtime
                // expects to read it.
                MensagemRecebida?.Invoke(mensagem, null);
            }

            /// <summary>
            /// inicia processamento
            /// </summary>
            public void Iniciar()
            {
                // Every call starts a new thread, and the field keeps only the most recent one.
                _threadProcessamento = new Thread(Processamento);
                _threadProcessamento.Start();
            }

            /// <summary>
            /// metodo para fechar o servidor
            /// </summary>
            public void Finalizar()
            {
                // Does nothing unless the pipe thread is still alive.
                if (_threadProcessamento != null && _threadProcessamento.IsAlive)
                {
                    FinalizarServidor();
                }
            }

            /// <summary>
            /// Cria uma conexão para ser utilizada no servidor pipe
            /// serve para desbloquear o WaitForConnection
            /// </summary>
            private void FinalizarServidor()
            {
                _processamentoFinalizado = true;
                // A close command is read on the pipe's own thread, which is not waiting for a
                // connection and leaves its loop once the command is handled.
                if (Thread.CurrentThread == _threadProcessamento)
                {
                    return;
                }
                // Connects as a client with a 500 ms timeout, which releases the server from
                // WaitForConnection so the loop can see the flag and exit. If no server is waiting
                // within 500 ms, Connect throws a TimeoutException to the caller.
                using (var pipe = new NamedPipeClientStream("FaturamentoVarejo"))
                {
                    pipe.Connect(500);
                }
            }
        }
    }
}
