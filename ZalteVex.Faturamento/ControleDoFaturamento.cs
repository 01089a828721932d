/*
 * Runs a tray-icon controller that starts, stops and shuts down billing, either through a RabbitMQ
 * queue processor or a package processor, chosen by configuration. A single instance, created by
 * Iniciar, wires the package processor's factory and events in its constructor and then activates
 * billing after checking routine versions in the Oracle database against Dependencias.xml. It also
 * starts a named-pipe listener whose numeric lines are marshalled to the UI thread as activate,
 * deactivate or close commands. When processing is not threaded, each package goes to a new
 * process or AppDomain running this same executable with a key, and its inconsistencies are read
 * back by that key. Closing stops the listener, deactivates billing, signals the sync server and
 * exits.
 */
using ZalteVex.Definicoes.Servidor;
using ZalteVex.Integracao;
using ZalteVex.Integracao.ArquivoXML_PC;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.SincronizacaoRemota;
using ZalteVex.Utilidades;
using RabbitMQ.Client;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;
using System.Linq;
using RabbitMQ.Client.Events;
using System.Timers;

namespace ZalteVex.Faturamento
{
    /// <summary>
    /// The constructor is private, so the instance comes only from Iniciar; menu clicks, pipe
    /// commands and processor events all end up in the Ativar, Desativar and Fechar methods here.
    /// </summary>
    public class ControleDoFaturamento : IProcessadorDeFila
    {
        #region Propridades Singleton
        /// <summary>
        /// Set by Iniciar and, when queue reception is on, earlier by ValidarConexao from inside
        /// the constructor; cleared by Finalizar.
        /// </summary>
        private static ControleDoFaturamento _instancia;
        /// <summary>
        /// Shared timer for the repeating "deactivated" balloon; IniciarAlerta creates it once, so
        /// EmitirAlerta always reconfigures the same object.
        /// </summary>
        private static System.Timers.Timer _timer;
        #endregion
        #region Propriedade
        /// <summary>
        /// Configuration snapshot; ValidarConexao and ValidarDependencias replace it with a fresh
        /// Registro.GetInstance() each time they run.
        /// </summary>
        private Registro _registro;
        #endregion

        #region Componentes
        private IContainer components;
        private NotifyIcon trayIcon;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem ativaToolStripMenuItem;
        private ToolStripMenuItem desativarToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem fecharToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem ativarMonitoramentotoolStripMenuItem2;
        #endregion


        #region Métodos
        /// <summary>
        /// The queue processor calls this back, because AtivarFaturamento installs this object as
        /// ProcessadorDeFila.Instancia.onChange; while active only Desativar is enabled among the
        /// three items it sets, and the trace toggle is locked.
        /// </summary>
        public void onChangeAtivo(bool newValue)
        {
            if (newValue)
            {
                desativarToolStripMenuItem.Enabled = true;
                ativaToolStripMenuItem.Enabled = false;
                ativarMonitoramentotoolStripMenuItem2.Enabled = false;
                ExibirNotificacao("O faturamento está ativado!", ToolTipIcon.Info);
            }
            else
            {
                desativarToolStripMenuItem.Enabled = false;
                ativaToolStripMenuItem.Enabled = true;
                ativarMonitoramentotoolStripMenuItem2.Enabled = true;
                ExibirNotificacao("O faturamento foi desativado!", ToolTipIcon.Info);
            }
        }
        #endregion

        #region Métodos

        /// <summary>
        /// Creating the instance performs the whole startup in the constructor; a second call does
        /// nothing while an instance exists.
        /// </summary>
        public static void Iniciar()
        {
            if (_instancia == null)
            {
                _instancia = new ControleDoFaturamento();
            }
        }

        public static System.Timers.Timer IniciarAlerta()
        {
            return _timer ?? (_timer = new System.Timers.Timer());
        }

        /// <summary>
        /// Deactivates billing before dropping the reference, so a later Iniciar builds a fresh
        /// controller and reruns the constructor's startup.
        /// </summary>
        public static void Finalizar()
        {
            if (_instancia != null)
            {
                _instancia.DesativarFaturamento();
                _instancia = null;
            }
        }

        #endregion


        #region Construtores

        /// <summary>
        /// Order matters: the factory and the Reiniciar and ProcessarExternamente handlers are
        /// attached before AtivarFaturamento switches a processor on, and the pipe listener starts
        /// only after activation was attempted. A TipoDeServidor other than the three listed
        /// registers no factory.
        /// </summary>
        private ControleDoFaturamento()
        {
            InitializeComponent();
            _registro = Registro.GetInstance();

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

            ProcessadorDePacotes.Instancia.Reiniciar += Processador_Instancia_Reiniciar;
            // In Thread mode packages stay in-process; any other mode routes each package through
            // Instancia_ProcessarExternamente and needs the remote enqueuer running.
            if (_registro.Faturamento.TipoDeProcessamento != TipoDeProcessamento.Thread)
            {
                ProcessadorDePacotes.Instancia.ProcessarExternamente += Instancia_ProcessarExternamente;
                ProcessadorRemoto.IniciarEnfileirador();
            }

            AtivarFaturamento();
            ValidarTextoBotaoMonitoramento();

            ControladorDeComandos.Instancia.MensagemRecebida += Instancia_MensagemRecebida;
            ControladorDeComandos.Instancia.Iniciar();

            IniciaServidorSincroRemota();

        }

        private void Processador_Instancia_Reiniciar(object sender, EventArgs e)
        {
            if (contextMenuStrip1.InvokeRequired)
            {
                // The restart arrives on a thread-pool thread; the tray icon is hidden on the UI thread.
                contextMenuStrip1.BeginInvoke(new EventHandler(Processador_Instancia_Reiniciar), sender, e);
                return;
            }

            // FecharFaturamento reads this flag and then sleeps 60000 ms before Application.Exit.
            Program.Reiniciar = true;

            Control.CheckForIllegalCrossThreadCalls = false;
            FecharFaturamento();
        }

        /// <summary>
        /// Blocks the calling thread until the external run ends. The package is stored under a
        /// unique key, and the same executable is started with "/faturarremotamente=&lt;key&gt;" so
        /// it can fetch it. Afterwards the inconsistencies recorded under that key are fed back to
        /// the package and the entry is removed. With a mode other than AppDomain or Aplicacao
        /// nothing is launched, yet the inconsistencies are still read and the entry removed.
        /// </summary>
        private void Instancia_ProcessarExternamente(object obj)
        {
            var pacote = (PacoteParaProcessamento)obj;
            var chaveUnica = ProcessadorRemoto.Instancia.IncluirPacoteParaProcessamentoRemoto(pacote);
            var parametro = string.Format("/faturarremotamente={0}", chaveUnica);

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

        private static void ExecutarPorAplicacao(string parametro)
        {
            // ManifestModule.FullyQualifiedName is the path of this assembly's file, so the child
            // process is another copy of this program that receives only the parameter.
            var processo = Process.Start(new ProcessStartInfo(typeof(ControleDoFaturamento).Assembly.ManifestModule.FullyQualifiedName, parametro));
            processo.WaitForExit();
        }

        /// <summary>
        /// Runs this assembly's entry point inside a new AppDomain whose base directory is the
        /// current directory, passing the parameter as its only argument. ExecuteAssembly returns
        /// when that entry point returns, and the domain is then unloaded.
        /// </summary>
        private static void ExecutarPorAppDomain(string parametro)
        {
            var configDominio = new AppDomainSetup();
            configDominio.ApplicationBase = Directory.GetCurrentDirectory();

            var dominio = AppDomain.CreateDomain("ControladorInicio", AppDomain.CurrentDomain.Evidence, configDominio);

            dominio.ExecuteAssembly(typeof(ControleDoFaturamento).Assembly.ManifestModule.FullyQualifiedName,
                                                            AppDomain.CurrentDomain.Evidence, new string[] { parametro });
            AppDomain.Unload(dominio);
        }

        /// <summary>
        /// Loads the integration DLL from the configured path and builds the configured class
        /// through its first constructor, invoked with no arguments. That constructor must
        /// therefore take no parameters, and the class must implement IFabricadorDeEsquema or the
        /// cast throws. An unknown type name makes GetType return null and the call throw.
        /// </summary>
        private IFabricadorDeEsquema ObterProcessadorDePacotesDaIntegracao()
        {
            var assembly = Assembly.LoadFile(_registro.Faturamento.DllIntegracao);
            var tipo = assembly.GetType(_registro.Faturamento.ClasseDoProcessador);

            return (IFabricadorDeEsquema)tipo.GetConstructors()[0].Invoke(null);
        }


        /// <summary>
        /// Thread running the remote sync server; it is set only for Compatibilidade servers, and
        /// FinalizaServidorSincroRemota checks it before signalling.
        /// </summary>
        Thread thrdServSincro;
        private ConnectionFactory factory;
        /// <summary>
        /// RabbitMQ connection opened by ValidarConexao as a reachability check; each successful
        /// validation assigns a new one.
        /// </summary>
        private IConnection connection;

        /// <summary>
        /// Only Compatibilidade servers run the remote sync server, on its own thread so the UI
        /// thread stays free.
        /// </summary>
        private void IniciaServidorSincroRemota()
        {
            if (_registro.TipoDeServidor == TipoDeServidor.Compatibilidade)
            {
                thrdServSincro = new System.Threading.Thread(ServidorSincroRemota.IniciarServSincroRemota);
                thrdServSincro.Start();
            }
        }

        /// <summary>
        /// Sets the server's shared Fechar flag, then opens and at once closes a TCP connection to
        /// localhost port 2081. It does nothing unless the thread started by
        /// IniciaServidorSincroRemota is still alive.
        /// </summary>
        private void FinalizaServidorSincroRemota()
        {
            if ((_registro.TipoDeServidor == TipoDeServidor.Compatibilidade) && (thrdServSincro != null) && (thrdServSincro.IsAlive))
            {
                try
                {
                    ServidorSincroRemota.Fechar = true;
                    TcpClient client = new TcpClient("localhost", 2081);
                    client.Close();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        #endregion

        #region Eventos

        /// <summary>
        /// The pipe listener passes the received text line as sender, so the command travels in
        /// that argument.
        /// </summary>
        void Instancia_MensagemRecebida(object sender, EventArgs e)
        {
            ProcessarComando(sender);
        }

        /// <summary>
        /// It first runs on the pipe thread and uses synchronous Invoke to rerun itself on the UI
        /// thread, so the pipe thread waits until the command is handled. A line that is not an
        /// integer makes Convert.ToInt32 throw. The exception comes back through Invoke, and the
        /// listener's empty catch absorbs it, drops that client and waits for a new connection.
        /// </summary>
        private void ProcessarComando(object comando)
        {
            if (contextMenuStrip1.InvokeRequired)
            {
                contextMenuStrip1.Invoke(new ParameterizedThreadStart(ProcessarComando), comando);
                return;
            }

            var conversaoComando = Convert.ToInt32(comando);

            // 1029 activates billing, 1030 deactivates it and 1031 closes the program. Any other
            // number is ignored.
            if (conversaoComando == Registro.WM_ATIVAR)
                AtivarFaturamento();
            else if (conversaoComando == Registro.WM_DESATIVAR)
                DesativarFaturamento();
            else if (conversaoComando == Registro.WM_FECHAR)
                FecharFaturamento();

        }

        private void ativaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AtivarFaturamento();
        }

        /// <summary>
        /// RecepcaoJson chooses between two paths: the queue processor, started only if a RabbitMQ
        /// connection opens, or the package processor. Both first check dependencies and stop on a
        /// version failure; if the check itself throws, the exception text is appended to
        /// log_instrumentado.txt beside the executable and activation continues. Nothing happens
        /// when the chosen processor is already active.
        /// </summary>
        private void AtivarFaturamento()
        {
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            try
            {
                if (!ValidarDependencias())
                    return;
            }
            catch (Exception ex)
            {
                File.AppendAllText(path + @"\log_instrumentado.txt", Environment.NewLine + string.Format("Erro ao validar dependencia: {0} !", ex.ToString()));
            }

            if (_registro.Faturamento.RecepcaoJson)
            {
                if (ValidarConexao())
                {
                    LogDebug.Ativo = _registro.Faturamento.MonitorarLog;
                    // Installed before the Ativo check, so callbacks reach this controller even
                    // when the queue processor was already running.
                    ProcessadorDeFila.Instancia.onChange = this;

                    if (!ProcessadorDeFila.Instancia.Ativo)
                    {
                        LogDebug.Ativo = _registro.Faturamento.MonitorarLog;
                        ProcessadorDeFila.Instancia.Ativo = true;
                        desativarToolStripMenuItem.Enabled = true;
                        ativaToolStripMenuItem.Enabled = false;
                        ativarMonitoramentotoolStripMenuItem2.Enabled = false;
                        ExibirNotificacao("O faturamento está ativado!", ToolTipIcon.Info);
                    }
                }

            }
            else
            {
                if (!ProcessadorDePacotes.Instancia.Ativo)
                {
                    LogDebug.Ativo = _registro.Faturamento.MonitorarLog;
                    ProcessadorDePacotes.Instancia.Ativo = true;
                    desativarToolStripMenuItem.Enabled = true;
                    ativaToolStripMenuItem.Enabled = false;
                    ativarMonitoramentotoolStripMenuItem2.Enabled = false;
                    ExibirNotificacao("O faturamento está ativado!", ToolTipIcon.Info);
                    // Turns off the repeating reminder that DesativarFaturamento started; the 300
                    // ms interval has no effect because the timer is left disabled.
                    EmitirAlerta(300, false);
                }
            }
        }

        /// <summary>
        /// Shows a balloon and returns false when the configuration can't be read or no RabbitMQ
        /// connection can be created from the configured host, user, password and port, all
        /// trimmed. With RecepcaoJson off it only refreshes the configuration and returns true.
        /// </summary>
        private bool ValidarConexao()
        {
            try
            {
                _registro = Registro.GetInstance();
            }
            catch (Exception e)
            {
                ExibirNotificacao(string.Format("Falha ao ativar o faturamento {0}{1}!", Environment.NewLine, e.Message), ToolTipIcon.Info);
                return false;
            }

            if (_registro.Faturamento.RecepcaoJson)
            {
                // When reached from the constructor, Iniciar has not yet stored the new object, so
                // this assignment makes the static instance refer to it already.
                _instancia = this;

                factory = new ConnectionFactory() { HostName = _registro.Faturamento.EnderecoFila.Trim(), UserName = _registro.Faturamento.UsuarioFila.Trim(), Password = _registro.Faturamento.SenhaFila.Trim(), Port = Convert.ToInt32(_registro.Faturamento.PortaFila) };
                try
                {
                    connection = factory.CreateConnection();
                }
                catch (Exception)
                {
                    ExibirNotificacao("O faturamento não está ativado, informações de conexão com RabbitMQ incorretas!", ToolTipIcon.Info);
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Checks each dependency listed in Dependencias.xml in the installation directory against
        /// the routine versions stored in PCVERSAOBD. It gathers one message per shortfall, shows
        /// them together and returns false if any was found. The work runs in a transaction on a
        /// new Oracle connection: a missing file cancels it, and on every other exit the finally
        /// calls FinalizarTransacao, even after the catch has cancelled.
        /// </summary>
        private bool ValidarDependencias()
        {
            try
            {
                _registro = Registro.GetInstance();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // The using disposes the connection on every return below.
            using (IPersistencia conexao = PersistenciaOracle.NovaInstancia(_registro.BancoDeDados.ObterStringDeConexao()))
            {
                conexao.IniciarTransacao();
                var registro = Registro.GetInstance();

                XmlDocument doc = new XmlDocument();

                try
                {
                    doc.Load(registro.DiretorioDeInstalacao + "Dependencias.xml");
                }
                catch (Exception)
                {
                    MessageBox.Show(string.Format("Arquivo de dependências (Dependencias.xml) não encontrado ou sem permissão de leitura na pasta de instalação {0}", registro.DiretorioDeInstalacao), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    conexao.CancelarTransacao();
                    return false;
                }

                try
                {
                    var nr = new XmlNodeReader(doc);
                    var serializer = new XmlSerializer(typeof(DadosDependecias));
                    var dadosDependencias = (DadosDependecias)serializer.Deserialize(nr);
                    bool blVersao = true;
                    string info = "";
                    // Any exception in this loop ends in the catch below with an error box, a
                    // cancel and false. Examples: a version part that is not a number, a version
                    // with fewer than three parts, or a dependency with no listed versions, where
                    // First throws.
                    foreach (var item in dadosDependencias.Dependecias)
                    {
                        // Sorted by their text rather than numeric value, so First and Last are
                        // the textually smallest and largest entries.
                        var versoes = item.Versoes.OrderBy(p => p.ToString());

                        // Picks the first row whose Rotina contains the routine name and whose
                        // Opcao matches exactly; finding no row counts as a shortfall and cites
                        // the first listed version.
                        var rotinaBanco = conexao.CarregarLista(new PCVERSAOBD(), ped => ped.Rotina.Contains(item.NomeRotina) && ped.Opcao == item.Opcao).FirstOrDefault();


                        if (rotinaBanco == null)
                        {
                            blVersao = false;

                            if (info != "")
                            {
                                info += "\n\n";
                            }
                            info += string.Format("Atualizar a rotina {0} para versão ou superior a {1} rodando a opção {2} Descrição: {3} ", item.NomeRotina, versoes.First(), item.Opcao, item.Descricao);
                        }
                        else
                        {
                            var versaoAtualArray = rotinaBanco.Versao.Trim().Split('.');
                            var versaoMinArray = versoes.First().Trim().Split('.');
                            var versaoMaxArray = versoes.Last().Trim().Split('.');
                            int menorAnterior = -1;
                            // Here only the major part is compared with the first listed version;
                            // minor and later parts are compared per listed version below, and
                            // only for versions sharing the installed major.
                            if (Convert.ToInt32(versaoAtualArray[0]) < Convert.ToInt32(versaoMinArray[0]))
                            {
                                blVersao = false;
                                if (info != "")
                                {
                                    info += "\n\n";
                                }
                                info += string.Format("Atualizar a rotina {0} para versão ou superior a {1} rodando a opção {2} Descrição: {3} ", item.NomeRotina, versoes.First(), item.Opcao, item.Descricao);
                            }
                            // For example, installed "2.4.2" against listed "2.4.5": majors and
                            // minors match, patch 2 < 5, so a message naming 2.4.5 is added.
                            // Installed "2.3.1" against only "2.4.0": minor 3 < 4 and
                            // menorAnterior is still -1, so a message naming 2.4.0 is added.
                            foreach (var versaoListada in versoes)
                            {
                                var versaoArray = versaoListada.Trim().Split('.');
                                if (Convert.ToInt32(versaoAtualArray[0]) == Convert.ToInt32(versaoArray[0]))
                                {
                                    if ((Convert.ToInt32(versaoAtualArray[1]) < Convert.ToInt32(versaoArray[1])) && (menorAnterior < Convert.ToInt32(versaoAtualArray[1])))
                                    {
                                        menorAnterior = Convert.ToInt32(versaoArray[1]);
                                        blVersao = false;

                                        if (info != "")
                                        {
                                            info += "\n\n";
                                        }
                                        info += string.Format("Atualizar a rotina {0} para versão ou superior a {1} rodando a opção {2} \nDescrição: {3} ", item.NomeRotina, versaoListada, item.Opcao, item.Descricao);
                                    }
                                    else if (Convert.ToInt32(versaoAtualArray[1]) == Convert.ToInt32(versaoArray[1]))
                                    {
                                        if (Convert.ToInt32(versaoAtualArray[2]) < Convert.ToInt32(versaoArray[2]))
                                        {
                                            blVersao = false;
                                            if (info != "")
                                            {
                                                info += "\n\n";
                                            }
                                            info += string.Format("Atualizar a rotina {0} para versão ou superior a {1} rodando a opção {2} \nDescrição: {3} ", item.NomeRotina, versaoListada, item.Opcao, item.Descricao);
                                        }
                                        else if (Convert.ToInt32(versaoAtualArray[2]) == Convert.ToInt32(versaoArray[2]))
                                        {
                                            if (versaoAtualArray.Length > 3 && versaoArray.Length > 3)
                                            {
                                                if (Convert.ToInt32(versaoAtualArray[3]) < Convert.ToInt32(versaoArray[3]))
                                                {
                                                    blVersao = false;
                                                    if (info != "")
                                                    {
                                                        info += "\n\n";
                                                    }
                                                    info += string.Format("Atualizar a rotina {0} para versão ou superior a {1} rodando a opção {2} \nDescrição: {3} ", item.NomeRotina, versaoListada, item.Opcao, item.Descricao);
                                                }
                                            }
                                        }
                                    }
                                    // menorAnterior keeps the minor part of the last listed version with a
                                    // matching major, and it gates the minor-part check on the
                                    // next one.
                                    menorAnterior = Convert.ToInt32(versaoArray[1]);
                                }
                            }
                        }
                    }
                    // blVersao starts true and any single shortfall clears it; info then holds
                    // every message, joined by blank lines.
                    if (!blVersao)
                    {
                        MessageBox.Show(info, "Alerta de Dependências", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                    else
                        return true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(String.Format("O Faturamento não foi Iniciado!{0}{0} Erro ao validar as dependencias {0}{0} Erro: {1} {0}!", Environment.NewLine, ex.Message), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    conexao.CancelarTransacao();
                    return false;
                }
                finally
                {
                    conexao.FinalizarTransacao();
                }
            }
        }

        /// <summary>
        /// Text containing "atualização" gets a different title and asks for a 40000 ms timeout;
        /// anything else shows under "Faturamento" for 2000 ms.
        /// </summary>
        private void ExibirNotificacao(string texto, System.Windows.Forms.ToolTipIcon icone)
        {

            if (texto.Contains("atualização"))
            {
                trayIcon.BalloonTipIcon = icone;
                trayIcon.BalloonTipTitle = "O Faturamento não foi Ativado!";
                trayIcon.BalloonTipText = texto;
                trayIcon.ShowBalloonTip(40000);
            }
            else
            {
                trayIcon.BalloonTipIcon = icone;
                trayIcon.BalloonTipTitle = "Faturamento";
                trayIcon.BalloonTipText = texto;
                trayIcon.ShowBalloonTip(2000);
            }
        }

        private void desativarToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DesativarFaturamento();
        }

        /// <summary>
        /// Follows the same two paths as AtivarFaturamento. Each shows a wait warning, switches its
        /// processor off and re-enables Ativar and the trace toggle. The queue path then shows the
        /// "deactivated" balloon once, while the package path starts the 30000 ms repeating
        /// reminder. Nothing happens if the chosen processor is already inactive.
        /// </summary>
        private void DesativarFaturamento()
        {
            if (_registro.Faturamento.RecepcaoJson)
            {
                if (ProcessadorDeFila.Instancia.Ativo)
                {
                    ExibirNotificacao("Aguarde enquando o faturamento é desativado!" + "\n\n" +
                                      "O encerramento inadequado do programa pode comprometer a integridade das informações que estão sendo importadas.", ToolTipIcon.Warning);
                    ProcessadorDeFila.Instancia.Ativo = false;
                    desativarToolStripMenuItem.Enabled = false;
                    ativaToolStripMenuItem.Enabled = true;
                    ativarMonitoramentotoolStripMenuItem2.Enabled = true;
                    ExibirNotificacao("O faturamento foi desativado!", ToolTipIcon.Info);
                }

            }
            else
            {
                if (ProcessadorDePacotes.Instancia.Ativo)
                {
                    ExibirNotificacao("Aguarde enquando o faturamento é desativado!" + "\n\n" +
                                          "O encerramento inadequado do programa pode comprometer a integridade das informações que estão sendo importadas.", ToolTipIcon.Warning);
                    ProcessadorDePacotes.Instancia.Ativo = false;
                    desativarToolStripMenuItem.Enabled = false;
                    ativaToolStripMenuItem.Enabled = true;
                    ativarMonitoramentotoolStripMenuItem2.Enabled = true;
                    EmitirAlerta(30000, ativarAlerta: true);
                }
            }
        }

        /// <summary>
        /// There is one shared timer. When false, it is disabled and does not repeat. When true, it
        /// fires every intervalo ms, and removing the handler before adding it keeps a single subscription
        /// across repeated calls.
        /// </summary>
        private void EmitirAlerta(int intervalo, bool ativarAlerta)
        {
            System.Timers.Timer timer = IniciarAlerta();
            timer.Interval = intervalo;
            timer.Enabled = ativarAlerta;
            timer.AutoReset = ativarAlerta;
            if (ativarAlerta)
            {
                timer.Elapsed -= MostrarDialog;
                timer.Elapsed += MostrarDialog;
            }
        }

        /// <summary>
        /// The timer's Elapsed event raises this, so it runs on a timer thread, not the UI thread.
        /// </summary>
        protected void MostrarDialog(object sender, ElapsedEventArgs e)
        {
            ExibirNotificacao("O faturamento foi desativado!", ToolTipIcon.Info);
        }

        private void fecharToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FecharFaturamento();
        }

        /// <summary>
        /// Order: stop the pipe listener, deactivate and release the singleton, signal the sync
        /// server, hide the tray icon, then exit the message loop. When a restart was requested,
        /// the UI thread sleeps 60000 ms before exiting.
        /// </summary>
        private void FecharFaturamento()
        {
            ControladorDeComandos.Instancia.Finalizar();
            ControleDoFaturamento.Finalizar();
            FinalizaServidorSincroRemota();
            trayIcon.Visible = false;
            if (Program.Reiniciar)
            {
                Thread.Sleep(60000);
            }
            Application.Exit();
        }

        #endregion


        /// <summary>
        /// Named-pipe command listener, kept as a lazily created singleton. Iniciar runs
        /// Processamento on a new thread. Each client on pipe "FaturamentoVarejo" is read line by
        /// line, and every line is raised as MensagemRecebida with the text as sender.
        /// </summary>
        public class ControladorDeComandos
        {

            private static ControladorDeComandos _instancia;
            public static ControladorDeComandos Instancia
            {
                get { return _instancia ?? (_instancia = new ControladorDeComandos()); }
            }
            /// <summary>
            /// True means stopped; Processamento clears it on start and FinalizarServidor sets it
            /// to end the loop.
            /// </summary>
            private bool _processamentoFinalizado = true;

            public event EventHandler MensagemRecebida;

            private ControladorDeComandos() { }

            /// <summary>
            /// Each pass creates a fresh pipe server, blocks until a client connects and reads
            /// until that client closes. An exception in a pass is swallowed and a new pass starts,
            /// so only the flag ends the thread.
            /// </summary>
            public void Processamento()
            {
                _processamentoFinalizado = false;
                try
                {
                    while (!_processamentoFinalizado)
                    {
                        try
                        {
                            using (var pipeServidor = new NamedPipeServerStream("FaturamentoVarejo"))
                            {
                                pipeServidor.WaitForConnection();
                                // Skips reading when the connection came from FinalizarServidor's
                                // wake-up client; the loop condition then ends the thread.
                                if (!_processamentoFinalizado)
                                {
                                    using (var sr = new StreamReader(pipeServidor))
                                    {
                                        string message;
                                        while ((message = sr.ReadLine()) != null)
                                        {
                                            DoMensagemRecebida(message);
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

            /// <summary>
            /// The message string is passed as sender with null event args; with no subscribers it
            /// is dropped.
            /// </summary>
            private void DoMensagemRecebida(string mensagem)
            {
                if (MensagemRecebida != null)
                    MensagemRecebida(mensagem, null);
            }


            private Thread _threadProcessamento;
            public void Iniciar()
            {
                _threadProcessamento = new Thread(Processamento);
                _threadProcessamento.Start();
            }

            /// <summary>
            /// Does nothing unless the listener thread exists and is still running.
            /// </summary>
            public void Finalizar()
            {
                if (_threadProcessamento != null && _threadProcessamento.IsAlive)
                {
                    FinalizarServidor();
                }
            }

            /// <summary>
            /// The flag is set before connecting so the woken listener sees it; Connect waits at
            /// most 500 ms for the server, and the client is closed straight away.
            /// </summary>
            private void FinalizarServidor()
            {
                _processamentoFinalizado = true;
                using (var pipeClient = new NamedPipeClientStream("FaturamentoVarejo"))
                {
                    pipeClient.Connect(500);
                }
            }

        }

        public static bool IniciarFaturamento { get; set; }
        /// <summary>
        /// This item is disabled while billing is active, so trace mode can only be flipped while
        /// billing is off.
        /// </summary>
        private void ativarMonitoramentotoolStripMenuItem2_Click(object sender, EventArgs e)
        {
            ProcessadorDePacotes.Instancia.ModoDeTraceAtivo = !ProcessadorDePacotes.Instancia.ModoDeTraceAtivo;
            ValidarTextoBotaoMonitoramento();
        }

        /// <summary>
        /// The label names the action the next click will perform, based on the processor's current
        /// trace state.
        /// </summary>
        private void ValidarTextoBotaoMonitoramento()
        {
            if (ProcessadorDePacotes.Instancia.ModoDeTraceAtivo)
            {
                ativarMonitoramentotoolStripMenuItem2.Text = "Desativar modo de Trace";
            }
            else
            {
                ativarMonitoramentotoolStripMenuItem2.Text = "Ativar modo de Trace";
            }
        }

        /// <summary>
        /// Builds the tray icon and its menu: Ativar, Desativar (starting disabled), the trace
        /// toggle and Fechar, with separators, each item wired to its click handler; the icon image
        /// comes from the class resources under "trayIcon.Icon".
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ControleDoFaturamento));
            trayIcon = new NotifyIcon(components);
            contextMenuStrip1 = new ContextMenuStrip(components);
            ativaToolStripMenuItem = new ToolStripMenuItem();
            desativarToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem3 = new ToolStripSeparator();
            ativarMonitoramentotoolStripMenuItem2 = new ToolStripMenuItem();
            toolStripMenuItem1 = new ToolStripSeparator();
            fecharToolStripMenuItem = new ToolStripMenuItem();
            contextMenuStrip1.SuspendLayout();
            // 
            // trayIcon
            // 
            trayIcon.BalloonTipIcon = ToolTipIcon.Info;
            trayIcon.ContextMenuStrip = contextMenuStrip1;
            trayIcon.Icon = (System.Drawing.Icon)resources.GetObject("trayIcon.Icon");
            trayIcon.Text = "Faturamento Auto-Serviço";
            trayIcon.Visible = true;
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                ativaToolStripMenuItem,
                desativarToolStripMenuItem,
                toolStripMenuItem3,
                ativarMonitoramentotoolStripMenuItem2,
                toolStripMenuItem1,
                fecharToolStripMenuItem});
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new System.Drawing.Size(189, 126);
            // 
            // ativaToolStripMenuItem
            // 
            ativaToolStripMenuItem.Name = "ativaToolStripMenuItem";
            ativaToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            ativaToolStripMenuItem.Text = "Ativar";
            ativaToolStripMenuItem.Click += ativaToolStripMenuItem_Click;
            // 
            // desativarToolStripMenuItem
            // 
            desativarToolStripMenuItem.Enabled = false;
            desativarToolStripMenuItem.Name = "desativarToolStripMenuItem";
            desativarToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            desativarToolStripMenuItem.Text = "Desativar";
            desativarToolStripMenuItem.Click += desativarToolStripMenuItem_Click;
            // 
            // toolStripMenuItem3
            // 
            toolStripMenuItem3.Name = "toolStripMenuItem3";
            toolStripMenuItem3.Size = new System.Drawing.Size(185, 6);
            // 
            // ativarMonitoramentotoolStripMenuItem2
            // 
            ativarMonitoramentotoolStripMenuItem2.Name = "ativarMonitoramentotoolStripMenuItem2";
            ativarMonitoramentotoolStripMenuItem2.Size = new System.Drawing.Size(188, 22);
            ativarMonitoramentotoolStripMenuItem2.Text = "Ativar modo de Trace";
            ativarMonitoramentotoolStripMenuItem2.Click += ativarMonitoramentotoolStripMenuItem2_Click;
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Size = new System.Drawing.Size(185, 6);
            // 
            // fecharToolStripMenuItem
            // 
            fecharToolStripMenuItem.Name = "fecharToolStripMenuItem";
            fecharToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            fecharToolStripMenuItem.Text = "Fechar";
            fecharToolStripMenuItem.Click += fecharToolStripMenuItem_Click;
            contextMenuStrip1.ResumeLayout(false);
        }
    }
}
