using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ZalteVex.Comunicacao;
using ZalteVex.Comunicacao.EnvioArquivo;

namespace ZalteVex.Tests.Comunicacao
{
    /// <summary>
    /// Shared by the ZalteVex.Comunicacao and ZalteVex.Comunicacao.Caixa tests: a free loopback port, a started server, a fresh folder and a
    /// wait with a deadline.
    /// </summary>
    public static class Rede
    {
        public static int PortaLivre()
        {
            var ouvinte = new TcpListener(IPAddress.Loopback, 0);
            ouvinte.Start();
            var porta = ((IPEndPoint)ouvinte.LocalEndpoint).Port;
            ouvinte.Stop();
            return porta;
        }

        /// <summary>
        /// Starts the server with a context that runs posted events at once: xunit's own context
        /// would wait at the end of the test for the AsyncOperations that Servidor and Cliente
        /// open and never complete, and the thread pool could run a ClienteConectado handler only
        /// after that client's first message was read. A test may give its own context instead.
        /// </summary>
        public static T Iniciar<T>(T servidor, SynchronizationContext contexto = null) where T : Servidor
        {
            SynchronizationContext.SetSynchronizationContext(contexto ?? new ContextoImediato());
            using (var iniciado = new ManualResetEvent(false))
            {
                servidor.Iniciado += (s, e) => iniciado.Set();
                servidor.Iniciar();
                if (!iniciado.WaitOne(10000))
                    throw new TimeoutException("servidor nao iniciou");
            }
            return servidor;
        }

        /// <summary>
        /// Starts a file-transfer server at 127.0.0.1 whose connected clients keep their files in pasta.
        /// </summary>
        public static ServidorProcessador<ProcessadorEnvioArquivo> IniciarServidorDeArquivos(int porta, string pasta)
        {
            var servidor = new ServidorProcessador<ProcessadorEnvioArquivo>("127.0.0.1", porta);
            servidor.ClienteConectado += (s, e) =>
                ((ClienteProcessador<ProcessadorEnvioArquivo>)e.Cliente).Processador.DiretorioDeArquivos = pasta;
            return Iniciar(servidor);
        }

        private class ContextoImediato : SynchronizationContext
        {
            public override void Post(SendOrPostCallback metodo, object estado)
            {
                metodo(estado);
            }
        }

        /// <summary>
        /// Keeps posted events until the test runs them, on its own thread, as a window's thread would.
        /// </summary>
        public class ContextoEmFila : SynchronizationContext
        {
            private readonly ConcurrentQueue<Action> _fila = new ConcurrentQueue<Action>();

            public override void Post(SendOrPostCallback metodo, object estado)
            {
                _fila.Enqueue(() => metodo(estado));
            }

            public void Executar()
            {
                Action acao;
                while (_fila.TryDequeue(out acao))
                    acao();
            }
        }

        public static string NovaPasta()
        {
            var pasta = Path.Combine(Path.GetTempPath(), "zaltevex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            return pasta;
        }

        public static bool Aguardar(Func<bool> condicao, int milissegundos = 30000)
        {
            var limite = DateTime.Now.AddMilliseconds(milissegundos);
            while (!condicao())
            {
                if (DateTime.Now > limite)
                    return false;
                Thread.Sleep(100);
            }
            return true;
        }
    }
}
