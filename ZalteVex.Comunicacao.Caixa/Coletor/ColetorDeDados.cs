/*
 * Collects the files produced by one registered IColetorDeDados and sends each one to a fixed TCP
 * endpoint from a background thread. DefinirInstancia swaps the collector and hooks its
 * ArquivoGerado event so that reported paths go into a shared list. It then starts the sender
 * thread if none is running and asks the collector to check for pending files. About once a second
 * the sender takes the list's lock and opens a new connection for each path through
 * ClienteProcessador with ProcessadorEnvioArquivo. It deletes each file once it is sent and then
 * empties the list.
 */
using ZalteVex.Comunicacao.EnvioArquivo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace ZalteVex.Comunicacao.Caixa.Coletor
{
    public static class ColetorDeDados
    {
        /// <summary>
        /// Holds the pending file paths and is also the lock object shared by DefinirInstancia, the
        /// event handler and the sender loop.
        /// </summary>
        private static List<string> _listaDeArquivos = new List<string>();
        private static int _porta;
        private static string _endereco;
        private static IColetorDeDados _instancia;
        private static Thread _threadEnvio;
        /// <summary>
        /// Starts true, so no loop runs until VerificarExecucaoEnvio clears it; the sender loop
        /// checks it once per pass.
        /// </summary>
        private static bool _processoEncerrado = true;

        public static IColetorDeDados Instancia
        {
            get { return _instancia; }
        }

        public static void DefinirInstancia<T>(string endereco, int porta, object[] parametrosConstrutor)
            where T : IColetorDeDados
        {
            lock (_listaDeArquivos)
            {
                _processoEncerrado = true;
                _endereco = endereco;
                _porta = porta;

                // Unhooks the old collector so it no longer feeds the list once it is replaced.
                if (_instancia != null)
                {
                    _instancia.ArquivoGerado -= instancia_ArquivoGerado;
                }

                // Uses whichever constructor reflection lists first, so parametrosConstrutor must
                // match that constructor's parameters in order and type.
                _instancia = (T)typeof(T).GetConstructors()[0].Invoke(parametrosConstrutor);
                _instancia.ArquivoGerado += instancia_ArquivoGerado;
                // Paths queued by the previous collector are dropped, not sent.
                _listaDeArquivos.Clear();
                VerificarExecucaoEnvio();
                // Runs while the lock is still held; because locks are reentrant, an ArquivoGerado
                // raised synchronously on this thread can still add to the list.
                _instancia.VerificarExistenciaDeArquivosParaEnvio();
            }
        }

        public static void Encerrar()
        {
            _processoEncerrado = true;

            // Polls every 100 ms; the wait can last up to the loop's one-second sleep plus any
            // sends in progress.
            if (_threadEnvio != null && _threadEnvio.IsAlive)
            {
                while (_threadEnvio.IsAlive)
                {
                    Thread.Sleep(100);
                }
            }
        }

        private static void VerificarExecucaoEnvio()
        {
            _processoEncerrado = false;
            if (_threadEnvio == null || !_threadEnvio.IsAlive)
            {
                _threadEnvio = new Thread(MonitorarEnvio);
                _threadEnvio.Start();
            }
        }

        private static void MonitorarEnvio()
        {
            while (!_processoEncerrado)
            {
                try
                {
                    // Waits at most one second for the lock, so a long DefinirInstancia or handler
                    // only delays this pass.
                    if (Monitor.TryEnter(_listaDeArquivos, 1000))
                    {
                        try
                        {
                            if (_listaDeArquivos.Count > 0)
                            {
                                foreach (var item in _listaDeArquivos)
                                {
                                    try
                                    {
                                        using (var tcpClient = new TcpClient(_endereco, _porta))
                                        using (var cliente = new ClienteProcessador<ProcessadorEnvioArquivo>(tcpClient))
                                        {
                                            cliente.Iniciar();
                                            cliente.Processador.EnviarArquivo(item);
                                        }
                                        // Reached only when the connection and send finish without
                                        // an exception; a failed send leaves the file on disk, and
                                        // the empty catch moves on to the next path.
                                        File.Delete(item);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                // Cleared whether or not each send succeeded, so a failed path is
                                // not tried again from this list.
                                _listaDeArquivos.Clear();
                            }
                        }
                        finally
                        {
                            Monitor.Exit(_listaDeArquivos);
                        }
                    }
                }
                catch (Exception)
                {
                }

                Thread.Sleep(1000);
            }
        }


        /// <summary>
        /// Takes the same lock as the sender, so paths are never added while the list is being
        /// iterated.
        /// </summary>
        private static void instancia_ArquivoGerado(object sender, DadosColetadosEventArgs e)
        {
            lock (_listaDeArquivos)
            {
                _listaDeArquivos.AddRange(e.Arquivos);
            }
        }


    }
}
