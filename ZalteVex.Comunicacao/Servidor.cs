/*
 * Accepts TCP connections on a background thread and wraps each one in a Cliente, which it tracks
 * until that client reports a disconnection. Iniciar creates the thread and an AsyncOperation, so
 * ClienteConectado and ClienteDesconectado are posted to the synchronization context that was
 * current when Iniciar ran. Iniciado and Finalizado, in contrast, are raised on the listener
 * thread. The accept loop polls every 100 ms and checks a stop flag that Finalizar sets, after
 * which Finalizar disconnects the remaining clients. Additions to and removals from the client
 * list are locked, and Clientes returns a copy taken under the lock.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.ComponentModel;

namespace ZalteVex.Comunicacao
{
    public class Servidor : IDisposable
    {
        private bool _encerramentoSolicitado;
        private string _endereco;
        private int _porta;
        /// <summary>
        /// Next client ID: the first client gets 1000 and each later one the next integer. Only the
        /// listener thread increments it.
        /// </summary>
        private int _idCliente = 1000;

        private Thread _threadProcessamento;
        /// <summary>
        /// Set by the listener thread itself when it starts and cleared in DoFinalizado, not by
        /// Iniciar.
        /// </summary>
        private bool _emExecucao;
        private SendOrPostCallback _metodoClienteConectado;
        private SendOrPostCallback _metodoClienteDesconectado;
        private AsyncOperation _operacao;
        private List<Cliente> _clientes = new List<Cliente>();

        public Servidor(string endereco, int porta)
        {
            this._endereco = endereco;
            this._porta = porta;
        }
        /// <summary>
        /// Spins until the listener thread exits, then disconnects every client, so none accepted
        /// meanwhile stays connected. The wait takes up to about 100 ms because of the accept
        /// loop's sleep.
        /// </summary>
        public void Finalizar()
        {
            if (this._emExecucao)
            {
                this._encerramentoSolicitado = true;
                while (_threadProcessamento.IsAlive)
                {
                }
                // Iterates the Clientes snapshot rather than _clientes, so a client removed from
                // the list during the loop does not disturb the enumeration.
                if (_clientes.Count > 0)
                    foreach (var cliente in Clientes)
                        cliente.Desconectar();
            }
        }

        /// <summary>
        /// Does nothing while running. Call it on the thread whose synchronization context should
        /// receive the client events. The listener starts asynchronously, and Iniciado signals that
        /// the socket is listening.
        /// </summary>
        public void Iniciar()
        {
            if (!this._emExecucao)
            {
                this._threadProcessamento = new Thread(this.MetodoIniciar);
                _operacao = AsyncOperationManager.CreateOperation(null);
                _metodoClienteConectado = new SendOrPostCallback(DoClienteConectado);
                _metodoClienteDesconectado = new SendOrPostCallback(DoClienteDesconectado);
                this._encerramentoSolicitado = false;
                this._threadProcessamento.Start();
            }
        }

        /// <summary>
        /// A parse, bind or accept failure is stored in erro and reaches Finalizado. A
        /// ThreadAbortException is caught without being stored, so Finalizado then reports no
        /// error. The finally always stops the listener and raises Finalizado.
        /// </summary>
        private void MetodoIniciar()
        {
            _emExecucao = true;
            TcpListener tcpListener = null;
            Exception erro = null;
            {
                try
                {
                    tcpListener = new TcpListener(IPAddress.Parse(this._endereco), this._porta);
                    tcpListener.Start();
                    DoIniciado();

                    while (!this._encerramentoSolicitado)
                    {
                        // Checking Pending avoids blocking in AcceptTcpClient, so the stop flag is
                        // seen within about 100 ms.
                        if (tcpListener.Pending())
                        {
                            TcpClient tcpClient = tcpListener.AcceptTcpClient();
                            this.MonitorarCliente(tcpClient);
                        }
                        Thread.Sleep(100);
                    }
                }
                catch (ThreadAbortException) { }
                catch (Exception ex)
                {
                    erro = ex;
                }
                finally
                {
                    if (tcpListener != null)
                        tcpListener.Stop();
                    DoFinalizado(erro);
                }
            }
        }

        /// <summary>
        /// Clears _emExecucao before raising the event, so handlers see the server as stopped. The
        /// result passed is the server itself, and cancelled is always false.
        /// </summary>
        private void DoFinalizado(Exception erro)
        {
            this._emExecucao = false;
            if (Finalizado != null)
            {
                Finalizado(this, new RunWorkerCompletedEventArgs(this, erro, false));
            }
        }

        /// <summary>
        /// Raised with null event args on the listener thread once the listener has started.
        /// </summary>
        private void DoIniciado()
        {
            if (Iniciado != null)
            {
                Iniciado(this, null);
            }
        }

        /// <summary>
        /// The Desconectado handler is attached before the client is listed and started, and the
        /// connect notification is posted before cliente.Iniciar runs.
        /// </summary>
        private void MonitorarCliente(TcpClient tcpClient)
        {
            Cliente cliente = CriarCliente(tcpClient);
            cliente.ID = _idCliente++;
            cliente.Desconectado += new ClienteDesconectadoEventHandler(cliente_ClienteDesconectado);

            bool gotLock = false;
            try
            {
                Monitor.Enter(_clientes, ref gotLock);
                _clientes.Add(cliente);
            }
            finally
            {
                if (gotLock) Monitor.Exit(_clientes);
            }

            NotificarClienteConectado(cliente);
            cliente.Iniciar();
        }

        /// <summary>
        /// Override to supply a Cliente subclass for each accepted connection; it is called on the
        /// listener thread.
        /// </summary>
        protected virtual Cliente CriarCliente(TcpClient tcpClient)
        {
            return new Cliente(tcpClient, true);
        }

        private void NotificarClienteConectado(Cliente cliente)
        {
            _operacao.Post(_metodoClienteConectado, cliente);
        }

        private void DoClienteConectado(object obj)
        {
            OnClienteConectado((Cliente)obj);
        }

        /// <summary>
        /// ConexaoNotificada runs in finally, so it is called even when there are no subscribers or
        /// a handler throws.
        /// </summary>
        private void OnClienteConectado(Cliente cliente)
        {
            try
            {
                if (ClienteConectado != null)
                {
                    ClienteConectadoEventArgs e = new ClienteConectadoEventArgs(cliente);
                    ClienteConectado(this, e);
                }
            }
            finally
            {
                cliente.ConexaoNotificada();
            }
        }



        public bool EmExecucao
        {
            get { return _emExecucao; }
        }

        /// <summary>
        /// Returns a copy made under the lock, so callers can enumerate it while clients connect or
        /// disconnect.
        /// </summary>
        public Cliente[] Clientes
        {
            get { lock (_clientes) return this._clientes.ToArray(); }
        }

        /// <summary>
        /// Runs on whatever thread the Cliente raises Desconectado on. Removal is locked and
        /// tolerates a client that is already gone. The disconnect is posted to the captured
        /// context, and then the client is disposed here.
        /// </summary>
        private void cliente_ClienteDesconectado(object sender, ClienteDesconectadoEventArgs e)
        {
            var cliente = (Cliente)sender;
            bool gotLock = false;
            try
            {
                Monitor.Enter(_clientes, ref gotLock);
                if (_clientes.Contains(cliente))
                    _clientes.Remove(cliente);
            }
            finally
            {
                if (gotLock) Monitor.Exit(_clientes);
            }

            NotificarClienteDesconectado(cliente, e);
            cliente.Dispose();
        }

        private void NotificarClienteDesconectado(Cliente cliente, ClienteDesconectadoEventArgs e)
        {
            _operacao.Post(_metodoClienteDesconectado, new object[] { cliente, e });
        }

        /// <summary>
        /// Unpacks the cliente and e pair built by NotificarClienteDesconectado. Subscribers
        /// receive the client, not the server, as sender.
        /// </summary>
        private void DoClienteDesconectado(object obj)
        {
            object[] parametros = (object[])obj;
            Cliente cliente = (Cliente)parametros[0];
            ClienteDesconectadoEventArgs e = (ClienteDesconectadoEventArgs)parametros[1];

            if (this.ClienteDesconectado != null)
            {
                ClienteDesconectado(cliente, e);
            }
        }

        public event ClienteDesconectadoEventHandler ClienteDesconectado;

        public event ClienteConectadoEventHandler ClienteConectado;
        public event EventHandler Iniciado;
        public event EventHandler Finalizado;

        /// <summary>
        /// Stops through Finalizar, which does nothing when the server is not running.
        /// </summary>
        public void Dispose()
        {
            this.Finalizar();
            GC.SuppressFinalize(this);
        }
    }
}
