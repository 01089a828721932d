using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using ZalteVex.Definicoes.Servidor;
using Newtonsoft.Json;
using ZalteVex.Entidades.Winthor;
using System.Threading;
using ZalteVex.Persistencia.Oracle;
using ZalteVex.Persistencia;
using System.IO;
using System.Reflection;

namespace ZalteVex.Integracao
{
    /// <summary>
    /// Esta classe representa o administrador isolado do servidor que administra os processadores da fila 
    /// </summary>
    public class ProcessadorDeFila
    {
        private bool _emExecucao;
        /// <summary>
        /// Obtém ou define o processador que será utilizado para fazer o tratamento dos eventos de mudança de estado de execução do processamento
        /// </summary>
        public IProcessadorDeFila onChange { get; set; }
        private bool _encerramentoSolicitado;
        private Thread _threadMonitoraFila = null;

        private IConnection connection;
        private IModel channel;
        private ConnectionFactory factory;
        private Registro _registro;
        private static ProcessadorDeFila _instancia = null;

        /// <summary>
        /// Obtém a instancia única da classe processador de pacotes em execução
        /// </summary>
        public static ProcessadorDeFila Instancia
        {
            get
            {
                if (_instancia == null)
                {
                    _instancia = new ProcessadorDeFila();
                }

                return _instancia;
            }
        }
        Dictionary<string, List<Int32>> _ThreadsExecucao = new Dictionary<string, List<Int32>>();


        /// <summary>
        /// Constroi a instancia da classe caso já não haja alguma instanciada
        /// </summary>
        private ProcessadorDeFila()
        {
            _registro = Registro.GetInstance();

            // Because Instancia already returns early when _instancia is set, this throw is only
            // reached if the constructor is invoked some other way.
            if (_instancia != null)
            {
                throw new Exception("Não é permitido mais de uma instancia da classe " + typeof(ProcessadorDeFila).Name);
            }

            _instancia = this;

            // Connection settings are read once here. Changes to the queue address or credentials
            // in Registro only take effect after Dispose and a new instance.
            factory = new ConnectionFactory()
            {
                HostName = _registro.Faturamento.EnderecoFila.Trim(),
                UserName = _registro.Faturamento.UsuarioFila.Trim(),
                Password = _registro.Faturamento.SenhaFila.Trim(),
                Port = Convert.ToInt32(_registro.Faturamento.PortaFila),
                // Without the client's own reconnection (on by default since RabbitMQ.Client 6),
                // as FinalizarProcessadores expects: its Abort after Close then does nothing
                // instead of throwing.
                AutomaticRecoveryEnabled = false
            };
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
                _emExecucao = value;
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
                    this.onChange.onChangeAtivo(_emExecucao);
                }
            }
        }
        /// <summary>
        /// Inicia os processadores de arquivos
        /// </summary>
        private void IniciarProcessadores()
        {
            _encerramentoSolicitado = false;
            _threadMonitoraFila = new Thread(MonitoraFila);
            _threadMonitoraFila.Start();


        }
        /// <summary>
        /// Finaliza os processadores finalizados
        /// </summary>
        private void FinalizarProcessadores()
        {
            if (_ThreadsExecucao != null)
            {
                _encerramentoSolicitado = true;
                // Waits until every queue's in-flight list is empty before closing the channel.
                while (
                        (_ThreadsExecucao.ContainsKey("vendas_nf") && _ThreadsExecucao["vendas_nf"].Count > 0) ||
                        (_ThreadsExecucao.ContainsKey("vendas") && _ThreadsExecucao["vendas"].Count > 0) ||
                        (_ThreadsExecucao.ContainsKey("cancelamentos") && _ThreadsExecucao["cancelamentos"].Count > 0) ||
                        (_ThreadsExecucao.ContainsKey("recargas") && _ThreadsExecucao["recargas"].Count > 0) ||
                        (_ThreadsExecucao.ContainsKey("giftcard") && _ThreadsExecucao["giftcard"].Count > 0) ||
                        (_ThreadsExecucao.ContainsKey("recebimentosfatura") && _ThreadsExecucao["recebimentosfatura"].Count > 0) ||
                        (_ThreadsExecucao.ContainsKey("complementos") && _ThreadsExecucao["complementos"].Count > 0) ||
                        (_ThreadsExecucao.ContainsKey("orcamentos") && _ThreadsExecucao["orcamentos"].Count > 0)
                        )
                {
                    Thread.Sleep(100);
                }
                try
                {
                    // Close is tried first and Abort always runs in finally, so the fields end up
                    // null even if Close throws. The next IniciarProcessadores then reconnects
                    // from scratch.
                    channel?.Close();
                    connection?.Close();
                    // Clearing the map is required before a restart, because GerarListener uses
                    // Add, which throws when a queue name is already a key.
                    _ThreadsExecucao.Clear();
                }
                finally
                {
                    channel?.Abort();
                    connection?.Abort();
                    channel = null;
                    connection = null;
                }


            }



        }
        /// <summary>
        /// Conecta ao servidor de filas e registra os consumidores de cada fila
        /// </summary>
        private void MonitoraFila()
        {
                try
                {
                        connection = factory.CreateConnection();
                        channel = connection.CreateModel();

                    GerarListener("vendas_nf", _registro.FaturamentosSimultaneos.VendaNF);
                    GerarListener("vendas", _registro.FaturamentosSimultaneos.Venda);
                    GerarListener("cancelamentos", _registro.FaturamentosSimultaneos.Complemento_cancelamento);
                    GerarListener("recargas", _registro.FaturamentosSimultaneos.Recarga);
                    GerarListener("giftcard", _registro.FaturamentosSimultaneos.Giftcard);
                    GerarListener("recebimentosfatura", _registro.FaturamentosSimultaneos.RecebimentoFatura);
                    GerarListener("complementos", _registro.FaturamentosSimultaneos.Complemento);
                    GerarListener("orcamentos", _registro.FaturamentosSimultaneos.Orcamentos);
            }
                catch (Exception ex)
                {
                    
                    // Setting Ativo to false runs FinalizarProcessadores and notifies onChange.
                    // The ReadLine then blocks this monitor thread until console input arrives.
                    Ativo = false;
                    Console.WriteLine("ERRO: " + ex.Message);
                    Console.ReadLine();                
                }

        }

        private EventingBasicConsumer GerarListener(string fila, int QuantidadeThreads)
        {
            Dictionary<string, Object> args = new Dictionary<string, Object>();
            // Caps each queue at 0x20000000 bytes (512 MiB). QueueDeclare must match the arguments
            // of an existing queue with the same name, so changing this value makes the declare
            // fail against a queue that already exists.
            args.Add(/* key:   */"x-max-length-bytes", /* value: */ 0x20000000);
            channel.QueueDeclare(queue: fila, durable: true, exclusive: false, autoDelete: false, arguments: args);
            var consumer = new EventingBasicConsumer(channel);
            _ThreadsExecucao.Add(fila, new List<Int32>());

            consumer.Received += (model, ea) =>
            {
                var body = ea.Body;
                String mensagem = Encoding.UTF8.GetString(body.ToArray());
                // Work runs on its own thread while this handler blocks below. That blocking keeps
                // the consumer from taking the next delivery until a slot frees up, so
                // QuantidadeThreads bounds the parallel work per queue.
                // The worker acknowledges the message once its work is done, so a message whose
                // processing fails or is cut off is delivered again, unless its JSON cannot be read.
                ProcessarPacoteAsync(mensagem, _ThreadsExecucao[fila], fila, channel, ea.DeliveryTag);

                // Spins until the running count for this queue drops below the configured limit.
                // With a limit of zero or less, this loop never ends after the first message.
                while (_ThreadsExecucao[fila].Count >= QuantidadeThreads)
                {
                    Thread.Sleep(10);
                }

                // During shutdown the handler waits until this queue's in-flight work drains, so
                // FinalizarProcessadores sees the counts reach zero before closing the channel.
                if (_encerramentoSolicitado)
                {
                    while (_ThreadsExecucao[fila].Count > 0)
                    {
                        Thread.Sleep(10);
                    }
                }
            };

            channel.BasicConsume(queue: fila, autoAck: false, consumer: consumer);
            return consumer;
        }

        private void ProcessarPacoteAsync(String mensagem, List<Int32> threadsExecucao, String fila, IModel channel, ulong deliveryTag)
        {
            Thread thread = new Thread(() => ProcessarMensagem(mensagem, channel, fila, deliveryTag));
            // The id is recorded before Start, so the worker's own removal in its finally block
            // always finds it.
            lock (threadsExecucao)
            {
                threadsExecucao.Add(thread.ManagedThreadId);
            }
            thread.Start();

            Console.WriteLine(String.Format("Quantidade Threads {0}", threadsExecucao.Count));
        }

        private void ProcessarMensagem(String mensagem, IModel channel, String fila, ulong deliveryTag)
        {

            using (IPersistencia persistencia = PersistenciaOracle.NovaInstancia(_registro.BancoDeDados.ObterStringDeConexao()))
            {
                try
                {
                    // Refreshes the shared Registro before each message, so configuration changes
                    // are picked up without restarting.
                    lock (_registro)
                    {
                        _registro = Registro.GetInstance();
                    }

                    StringBuilder inconsistencias = new StringBuilder();
                    EsquemaExportacao esquema = JsonConvert.DeserializeObject<EsquemaExportacao>(mensagem);
                    ProcessadorDePacotes.ProcessarEsquema(esquema, _registro, inconsistencias);

                    // Only packages that produced inconsistencies are logged to PCLOGFATVAREJO.
                    // The log row stores the full raw message and the queue name as Tipo.
                    if(inconsistencias.Length > 0)
                    {
                        persistencia.IniciarTransacao();

                        PCLOGFATVAREJO log =
                        new PCLOGFATVAREJO()
                        {
                            Numlog = persistencia.ObterNumeroSequencial("DFSEQ_PCLOGFATVAREJO"),
                            Numcaixa = esquema.Numcaixa,
                            Data = DateTime.Now,
                            Arquivo = mensagem,
                            Detalhes = inconsistencias.ToString(),
                            Numpedecf = esquema.Pedido?.Pedido.Numpedecf,
                            Tipo = fila
                        };

                        persistencia.Persistir(TipoPersistencia.Inserir, log);

                        persistencia.FinalizarTransacao();
                    }   

                    channel.BasicAck(deliveryTag: deliveryTag, multiple: false);
                }
                catch (Exception ex)
                {
                    String exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    File.AppendAllText(exePath + @"\log_instrumentado.txt", Environment.NewLine + String.Format("Falha ao importar venda : {0}", ex.Message));
                    // Also runs when the failure happened before IniciarTransacao, for example on
                    // JSON that cannot be deserialized.
                    persistencia.CancelarTransacao();
                    // Back to the queue to be delivered again, unless its JSON cannot be read, which no
                    // later delivery can pass; a closed channel has already put it back.
                    if (channel.IsOpen)
                    {
                        channel.BasicNack(deliveryTag: deliveryTag, multiple: false, requeue: !(ex is JsonException));
                    }
                }
                finally
                {
                    // Removal always runs, even on failure. Otherwise the queue's slot would never
                    // free up and both the throttle and the shutdown waits would block forever.
                    RemoverThreadEmExecucao(Thread.CurrentThread, fila);
                }
            }




        }

        private void RemoverThreadEmExecucao(Thread thread, String fila)
        {
            lock (_ThreadsExecucao[fila])
            {
                if (_ThreadsExecucao[fila].Contains(thread.ManagedThreadId))
                {
                    _ThreadsExecucao[fila].Remove(thread.ManagedThreadId);
                }
            }
        }

        /// <summary>
        /// Finaliza todos os recursos utilizados pela instancia
        /// </summary>
        public void Dispose()
        {
            FinalizarProcessadores();
            // Clearing the static lets the next Instancia access build a fresh object with fresh
            // connection settings.
            _instancia = null;
        }
    }
}
