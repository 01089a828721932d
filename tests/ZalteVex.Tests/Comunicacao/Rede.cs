using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ZalteVex.Comunicacao;

namespace ZalteVex.Tests.Comunicacao
{
    /// <summary>
    /// Shared by the 002/003 tests: a free loopback port, a started server, a fresh folder and a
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
        /// Starts the server with no synchronization context on the test thread, as in a console
        /// or service: xunit's own context would wait at the end of the test for the
        /// AsyncOperations that Servidor and Cliente open and never complete.
        /// </summary>
        public static T Iniciar<T>(T servidor) where T : Servidor
        {
            SynchronizationContext.SetSynchronizationContext(null);
            using (var iniciado = new ManualResetEvent(false))
            {
                servidor.Iniciado += (s, e) => iniciado.Set();
                servidor.Iniciar();
                if (!iniciado.WaitOne(10000))
                    throw new TimeoutException("servidor nao iniciou");
            }
            return servidor;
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
