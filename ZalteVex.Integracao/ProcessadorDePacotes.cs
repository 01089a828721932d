using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

using ZalteVex.Entidades;
using ZalteVex.Entidades.Caixa;
using ZalteVex.Entidades.Winthor;

using ZalteVex.Utilidades;
using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;

using ZalteVex.Integracao.Importadores;
using ZalteVex.Integracao.Validadores;

using ZalteVex.Definicoes.Servidor;
using ZalteVex.Comunicacao;
using ZalteVex.Comunicacao.Monitoramento;
using System.Runtime.Remoting.Activation;
using Oracle.ManagedDataAccess.Client;
using Newtonsoft.Json;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;

namespace ZalteVex.Integracao
{
    /// <summary>
    /// Esta classe representa o administrador isolado do servidor que administra os processadores de arquivos e e a integração dos dados do faturamento remoto
    /// </summary>
    public class ProcessadorDePacotes: IDisposable
    {
        private static ProcessadorDePacotes _instancia = null;
        private bool _encerramentoSolicitado;
        private Thread _threadProcessamento;
        private Registro _registro;
        private bool _emExecucao;
        private Thread _threadTransferirArquivos;
        private static AsyncOperation _operacao;
        private bool _reinicioSolicitado;

        /// <summary>
        /// Obtém ou define o processador que será utilizado para fazer o tratamento dos eventos de mudança de estado de execução do processamento
        /// </summary>
        public IProcessadorDePacote onChange { get; set; }
        
        /// <summary>
        /// Obtém a instancia única da classe processador de pacotes em execução
        /// </summary>
        public static ProcessadorDePacotes Instancia
        {
            get
            {
                if (_instancia == null)
                {
                    _instancia = new ProcessadorDePacotes();
                }

                return _instancia;
            }
        }
        /// <summary>
        /// Obtém ou define se a execução do processamento deve ser ativa
        /// </summary>
        public bool Ativo
        {
            get
            {
                return _emExecucao;
            }
            set
            {
                if (value)
                {
                    IniciarProcessadores();
                }
                else
                {
                    FinalizarProcessadores();
                }
                if (this.onChange != null)
                {
                    this.onChange.onChangeAtivo(value);
                }
            }
        }

        /// <summary>
        /// Obtém ou define se o processamento deve ser feito em modo de trace, onde as informações do processamento vai ser gravadas no mesmo diretório de exportação do faturamento
        /// </summary>
        public Boolean ModoDeTraceAtivo { get; set; }

        List<Int32> _threadsExecucao = new List<Int32>();
        Queue<PacoteParaProcessamento> _pacotesParaSeremProcessados = new Queue<PacoteParaProcessamento>();
        List<IFabricadorDeEsquema> _fabricadores = new List<IFabricadorDeEsquema>();
        MonitoramentoDiretorio _monitoramentoArquivos;

        /// <summary>
        /// Constroi a instancia da classe caso já não haja alguma instanciada
        /// </summary>
        private ProcessadorDePacotes()
        {
            if (_instancia != null)
            {
                throw new Exception("Não é permitido mais de uma instancia da classe " + typeof(ProcessadorDePacotes).Name);
            }

            _instancia = this;
            _registro = Registro.GetInstance();

            // Instancia returns this object, because _instancia was assigned just above; without
            // that assignment this call would recurse. ModoDeTraceAtivo is still false at this
            // point, so the trace folder is only created here if that default changes.
            if (ProcessadorDePacotes.Instancia.ModoDeTraceAtivo)
            {
                Directory.CreateDirectory(Path.Combine(_registro.DiretorioArquivosRejeitados, "trace"));
            }
        }

        public void RegistrarFabricador(IFabricadorDeEsquema fabricador)
        {
            // Registration is ignored while processing is active, and at most one fabricator per
            // concrete type is kept.
            if (!this.Ativo && !_fabricadores.Contains(fabricador))
            {
                if (!(from fab in _fabricadores select fab.GetType()).Contains(fabricador.GetType()))
                {
                    this._fabricadores.Add(fabricador);
                }
            }
        }

        /// <summary>
        /// Inicia os processadores de arquivos
        /// </summary>
        private void IniciarProcessadores()
        {
            ZalteVex.Utilidades.LogPerformance._logAtivo = _registro.Faturamento.MonitorarLog;
            ZalteVex.Utilidades.LogPerformance.InitializePerformanceLog();

            // Two modes. In the unlimited mode, each arriving file is processed right away through
            // the directory watcher. In the limited mode, a polling loop caps how many packages
            // run at once.
            if (!_registro.Faturamento.FaturamentoLimitado)
            {
                IniciarMonitoramentoArquivos();
            }
            else 
            {
                 _encerramentoSolicitado = false;

                _threadTransferirArquivos = new Thread(TransferirArquivos);
                _threadTransferirArquivos.Start();

                _threadProcessamento = new Thread(ProcessarFilaDePacotes);
                _threadProcessamento.Start();
            }



        }

        /// <summary>
        /// Inicia o monitoramento de pastas, que ira executar somente quando chegar novos arquivos
        /// </summary>
        private void IniciarMonitoramentoArquivos()
        {
            // The folder watcher keeps running once started, so a later activation reuses it
            // instead of adding another one.
            if (_monitoramentoArquivos != null)
            {
                return;
            }
            MonitoramentoDiretorio monitoramento = _monitoramentoArquivos = new MonitoramentoDiretorio("");
            monitoramento.ArquivoRecebido += new ArquivoRecebidoEventHandler(OnArquivoRecebido);

            monitoramento.IniciarEventoMonitoramento();
        }

        /// <summary>
        /// Evento que é executado quando um novo arquivo é gerado pelo faturamento remoto e é transferido para o seu diretório de processamento
        /// </summary>
        private void OnArquivoRecebido(object sender, ArquivoRecebidoEventArgs e)
        {
            ProcessarPacoteImediatamente(e.NomeArquivo);
        }

        /// <summary>
        /// Finaliza os processadores finalizados
        /// </summary>
        private void FinalizarProcessadores()
        {
            if (_threadProcessamento != null)
            {
                _encerramentoSolicitado = true;
                // Waits for the polling loop to leave, which it signals through _emExecucao in its
                // finally block, and for all workers to finish. Packages started through the
                // directory watcher are not tracked here.
                while (_emExecucao || _threadsExecucao.Count > 0)
                {
                    Thread.Sleep(100);
                }
                _threadProcessamento = null;
            }            

        }

        /// <summary>
        /// Método que transfere os arquivos do diretório de mutex para o diretório que é monitorado pelo processador
        /// </summary>
        private void TransferirArquivos()
        {
            while (!_encerramentoSolicitado)
            {
                MonitoramentoDiretorio processandoArquivos = new MonitoramentoDiretorio("");
                processandoArquivos.TransferirPastaProcessando();
                Thread.Sleep(10000);
            }
        }

        /// <summary>
        /// Processa o arquivo passado mediatamente, então a fila de processamento não será usada
        /// </summary>
        /// <param name="Arquivo">Caminho completo do arquivo que será processado</param>
        private void ProcessarPacoteImediatamente(String Arquivo)
        {
            // Only the first registered fabricator is used, so at least one must be registered
            // before files arrive.
            PacoteParaProcessamento pacote = this._fabricadores[0].ObterPacoteDeArquivo(Arquivo);
            Guid identificadorDaTask = Guid.NewGuid();            
            LogPerformance.write(String.Format("iniciando o processamento do arquivo {0}. O Identificador da task de execução é {1}", Path.GetFileName(Arquivo), identificadorDaTask));

            processarPacoteAsyncDelegate delegateProcessar = this.ProcessarPacote;

            // BeginInvoke runs the work on the thread pool. That worker's id is never added to
            // _threadsExecucao, so RemoverThreadEmExecucao finds nothing to remove and does not
            // abort it.
            delegateProcessar.BeginInvoke(pacote, (parameter) => {
                LogPerformance.write(String.Format("fim do processamento do arquivo {0}. O Identificador da task de execução é {1}", Path.GetFileName(Arquivo), parameter.AsyncState));
            }, identificadorDaTask);
            
        }

        /// <summary>
        /// Método com loop infinito que verifica se tem arquivos para processar e executa as threads de processamento dos arquivos
        /// </summary>
        private void ProcessarFilaDePacotes()
        {
            // Without a Reiniciar handler, the restart check is disabled from the start.
            _reinicioSolicitado = Reiniciar == null;

            try
            {
                _emExecucao = true;
                lock (_registro)
                {
                    _registro = Registro.GetInstance();
                }
                while (!_encerramentoSolicitado)
                {
                    Thread.Sleep(1500);
                    lock (_threadsExecucao)
                    {
                        //garante que ira processar pacotes, caso necessario
                        ObterPacotesDosFabricadores();

                        lock (_pacotesParaSeremProcessados)
                        {
                            // Reorders pending packages by Identificador, highest first, on every
                            // cycle.
                            _pacotesParaSeremProcessados = new Queue<PacoteParaProcessamento>(_pacotesParaSeremProcessados.OrderByDescending(p => { return p.Identificador; }));

                            try
                            {
                                // Starts workers until FaturamentosSimultaneos are running or the
                                // queue is empty. For example, with a limit of 4, 1 running and 5
                                // queued, it dequeues 3.
                                while (_threadsExecucao.Count < _registro.Faturamento.FaturamentosSimultaneos && _pacotesParaSeremProcessados.Count > 0)
                                {
                                    PacoteParaProcessamento pacote = _pacotesParaSeremProcessados.Dequeue();
                                    ProcessarPacoteAsync(pacote, _threadsExecucao);
                                }
                            }
                            catch
                            {
                                
                            }

                        }
                    }

                    if (!_registro.Faturamento.ProcessamentoServico)
                    {
                        VerificarHorarioDeReinicio();
                    }
                }
            }
            finally
            {
                _emExecucao = false;
            }
        }

        /// <summary>
        /// Verifica se chegou no horario de reiniciar o faturamento. Caso positivo reinicia a execução do servidor.
        /// </summary>
        private void VerificarHorarioDeReinicio()
        {
            if (!_reinicioSolicitado)
            {
                TimeSpan now = DateTime.Now - DateTime.Now.Date;
                // Compares against MarcoZero as "hours,minutes" with no zero padding; for example,
                // 03:05 gives "3,5". Once triggered, it does not fire again for the life of this
                // loop.
                if (String.Format("{0},{1}", now.Hours, now.Minutes) == _registro.Faturamento.MarcoZero)
                {
                    _reinicioSolicitado = true;
                    if (Reiniciar != null)
                    {
                        // Posts the restart through an operation created on this polling thread,
                        // which has no synchronization context, so Reiniciar runs on a thread-pool
                        // thread; a handler that needs its own thread moves there itself.
                        _operacao = AsyncOperationManager.CreateOperation(null);
                        _operacao.Post((obj) => Reiniciar(null, null), null);
                    }
                }
            }
        }

        /// <summary>
        /// Verifica se há novos pacotes na pasta de processamento
        /// </summary>
        private void ObterPacotesDosFabricadores()
        {
            GC.Collect();
            // Asks only for enough packages to fill the free slots. For example, with a limit of
            // 4, 1 running and 1 queued, each fabricator is asked for 2, so the total can exceed
            // the free slots when several fabricators are registered.
            int quantidadeNovosArquivos = _registro.Faturamento.FaturamentosSimultaneos - _threadsExecucao.Count;
            if (_pacotesParaSeremProcessados.Count < quantidadeNovosArquivos)
            {
                quantidadeNovosArquivos -= _pacotesParaSeremProcessados.Count;
                if (quantidadeNovosArquivos > 0) //carrega a quantidade de novos pacotes para preencher as threads de processamento
                {
                    foreach (IFabricadorDeEsquema fabricador in _fabricadores)
                    {
                        PacoteParaProcessamento[] pacotes = fabricador.ObterNovosPacotes(quantidadeNovosArquivos);
                        if (pacotes != null && pacotes.Length > 0)
                        {
                            // Called synchronously, while this thread already holds the queue
                            // lock, so the enqueue completes before the dispatch step that
                            // follows.
                            AdicionarPacotesAsync(pacotes);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Processa de forma assincrona
        /// </summary>
        /// <param name="pacote">Pacote a ser processado</param>
        /// <param name="threadsExecucao">Lista das threads em execução</param>
        private void ProcessarPacoteAsync(PacoteParaProcessamento pacote, List<Int32> threadsExecucao)
        {
            Thread thread = new Thread(ProcessarPacote);
            threadsExecucao.Add(thread.ManagedThreadId);
            thread.Start(pacote);            
        }

        private delegate void processarPacoteAsyncDelegate(Object pacote);

        /// <summary>
        /// Processa o pacote
        /// </summary>
        /// <param name="obj">Pacote a ser processado</param>
        private void ProcessarPacote(Object obj)
        {
            try
            {
                if (_registro.Faturamento.TipoDeProcessamento == TipoDeProcessamento.Thread)
                {
                    Guid identificadorDaTask = Guid.NewGuid();
                    LogPerformance.write(String.Format("iniciando o processamento do item {0}", identificadorDaTask));

                    PacoteParaProcessamento pacote = (PacoteParaProcessamento)obj;
                    StringBuilder inconsistencias = new StringBuilder();

                    ProcessarPacote(pacote, _registro, inconsistencias, this.ModoDeTraceAtivo);

                    // Passes the collected inconsistencies to the package, including an empty set
                    // when nothing was found.
                    pacote.EsquemaProcessado(inconsistencias);

                    LogPerformance.write(String.Format("fim do processamento do item {0}", identificadorDaTask));
                }
                else
                {
                    ProcessarExternamente(obj);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    System.IO.File.WriteAllText(Path.Combine(_registro.DiretorioRecebimentoArquivos, "erro_faturamento_xml.log"), ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace);
                }
                catch { }
            }
            finally
            {
                // Removal always runs. For a thread that is still tracked, this also ends the
                // thread with Abort, so no code after this point in the worker executes.
                RemoverThreadEmExecucao(Thread.CurrentThread);
            }

        }

        /// <summary>
        /// Processa a mensagem remota com base no identificador
        /// </summary>
        /// <param name="identificador">Identificador da mensagem a ser processada</param>
        public static void ProcessarPorIdentificadorRemoto(String identificador)
        {
            ProcessadorRemoto processador = ProcessadorRemoto.ObterProcessadorRemoto();
            StringBuilder inconsistencias = new StringBuilder();
            try
            {
                PacoteProcessamentoRemoto pacote =
                    new PacoteProcessamentoRemoto(Serializador.Deserializar<EsquemaExportacao>(processador.ObterPacoteRemoto(identificador)));
                if (pacote != null)
                {
                    ProcessarPacote(pacote, Registro.GetInstance(), inconsistencias, false);
                    processador.FinalizarProcessamento(identificador, inconsistencias);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    inconsistencias.AppendLine("Erro ao processar identificador " + identificador );
                    inconsistencias.AppendLine();
                    inconsistencias.AppendLine(ex.Message);
                    processador.FinalizarProcessamento(identificador, inconsistencias);
                }
                catch { }
            }
        }
        /// <summary>
        /// Processa o pacote de parâmetro e seus arquivos
        /// </summary>
        /// <param name="pacote">O pacote que reúne os arquivos que irão ser processados</param>
        private static void ProcessarPacote(PacoteParaProcessamento pacote, Registro registro, StringBuilder inconsistencias, Boolean traceAtivo)
        {
            if (pacote.PacoteValido)
            {
                ImportadorDeDados importador = null;
                IPersistencia persistencia = null;

                try
                {
                    importador = new ImportadorDeDados(persistencia = PersistenciaOracle.NovaInstancia(registro.BancoDeDados.ObterStringDeConexao()), traceAtivo, inconsistencias);
                    importador.RegistrarValidador(new ValidadorDeChavePrimaria());
                    importador.RegistrarValidador(new ValidadorCadastrosItemPedido());
                    importador.RegistrarValidador(new ValidadorCadastrosPedido());
                    importador.RegistrarValidador(new ValidadorInconsistencias());
                    importador.Importar(pacote.Esquema);
                }
                catch (Exception ex)
                {
                    StackTrace trace = new StackTrace(ex, true);

                    // Frame 0 is where the exception was thrown. The line number is 0 when no
                    // debug symbols are available.
                    inconsistencias.AppendLine(String.Format("Erro na linha {0}", trace.GetFrame(0).GetFileLineNumber().ToString()));
                    inconsistencias.AppendLine(String.Format("Erro ao processar  pacote\n\nMensagem: {0}\n\nTrace:\n{1}", ex.Message, ex.StackTrace));


                }
                finally
                {
                    // The package's connection goes back to the pool.
                    persistencia?.Dispose();
                }

                if (traceAtivo)
                {
                    GerarArquivoDeTrace(pacote, Path.Combine(registro.DiretorioArquivosRejeitados, "trace"), inconsistencias);
                }
            }
            else if (pacote.Esquema == null)
            {

                // A package that is invalid but still has an Esquema adds nothing here, so it is
                // reported with no inconsistencies.
                inconsistencias.AppendLine("ERROARQUIVO");
            }
        }

        public static void ProcessarEsquema(EsquemaExportacao esquemaProcessar, Registro registro, StringBuilder inconsistencias)
        {
            ImportadorDeDados importador = null;
            IPersistencia persistencia = null;

            try
            {
                importador = new ImportadorDeDados(persistencia = PersistenciaOracle.NovaInstancia(registro.BancoDeDados.ObterStringDeConexao()), false, inconsistencias);
                importador.RegistrarValidador(new ValidadorDeChavePrimaria());
                importador.RegistrarValidador(new ValidadorCadastrosItemPedido());
                importador.RegistrarValidador(new ValidadorCadastrosPedido());
                importador.RegistrarValidador(new ValidadorInconsistencias());
                importador.Importar(esquemaProcessar);
            }
            catch (Exception ex)
            {
                StackTrace trace = new StackTrace(ex, true);

                inconsistencias.AppendLine(String.Format("Erro na linha {0}", trace.GetFrame(0).GetFileLineNumber().ToString()));
                inconsistencias.AppendLine(String.Format("Erro ao processar  pacote\n\nMensagem: {0}\n\nTrace:\n{1}", ex.Message, ex.StackTrace));
            }
            finally
            {
                // The package's connection goes back to the pool.
                persistencia?.Dispose();
            }
        }

        private static void GerarArquivoDeTrace(PacoteParaProcessamento pacote, String diretorio, StringBuilder inconsistencias)
        {
            if (inconsistencias.Length > 0)
            {
                try
                {
                    if (!Directory.Exists(diretorio))
                    {
                        Directory.CreateDirectory(diretorio);
                    }

                    // The trace file takes the package identifier with its extension replaced by
                    // ".trace". Any older file with that name is overwritten.
                    String caminhoPacote = Path.Combine(diretorio, Path.ChangeExtension(pacote.Identificador, ".trace"));
                    if (File.Exists(caminhoPacote))
                    {
                        File.Delete(caminhoPacote);
                    }

                    File.WriteAllText(caminhoPacote, inconsistencias.ToString());
                }
                catch { }
            }
        }

        /// <summary>
        /// Remove a thread de execução da lista de threads em execução
        /// </summary>
        /// <param name="thread">Thread atual</param>
        private void RemoverThreadEmExecucao(Thread thread)
        {
            lock (_threadsExecucao)
            {
                if (_threadsExecucao.Contains(thread.ManagedThreadId))
                {
                    _threadsExecucao.Remove(thread.ManagedThreadId);
                    thread.Abort();
                }
            }
        }

        /// <summary>
        /// Evento gerado quando o pacote de parametro deve ser processado externamente
        /// </summary>
        public event ParameterizedThreadStart ProcessarExternamente;
        /// <summary>
        /// Evento disparado para alertar que o processador deseja reiniciar o serviço
        /// </summary>
        public event EventHandler Reiniciar;

        private void AdicionarPacotes(PacoteParaProcessamento[] pacotes)
        {
            Thread thread = new Thread(AdicionarPacotesAsync);
            thread.Start(pacotes);
        }
        private void AdicionarPacotesAsync(Object obj)
        {
            lock (_pacotesParaSeremProcessados)
            {
                PacoteParaProcessamento[] pacotes = (PacoteParaProcessamento[])obj;
                foreach (PacoteParaProcessamento pacote in pacotes)
                {
                    // Skips packages whose Identificador is already queued, so repeated polls do
                    // not schedule the same package twice.
                    if (!(from pct in this._pacotesParaSeremProcessados select pct.Identificador).Contains(pacote.Identificador))
                    {
                        this._pacotesParaSeremProcessados.Enqueue(pacote);
                    }
                }
            }
        }

        /// <summary>
        /// Finaliza todos os recursos utilizados pela instancia
        /// </summary>
        public void Dispose()
        {
            FinalizarProcessadores();
            _instancia = null;
        }
    }
}
