/*
 * Listens on TCP port 2081 and hands each accepted socket to a new SincronizacaoRemota on its own
 * thread, so no request state is shared between connections. Any failure ends the loop and goes to
 * the trace.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;

namespace ZalteVex.SincronizacaoRemota
{
    public class ServidorSincroRemota
    {
        private static bool _fechar;

        public static bool Fechar
        {
            set { _fechar = value; }
            get { return _fechar; }
        }

        public static void IniciarServSincroRemota()
        {
            try
            {
                TcpListener tcpSincroRemota = new TcpListener(2081);
                Socket clienteSocket = null;
                tcpSincroRemota.Start();
                // AcceptSocket blocks, so Fechar set to true is seen only after one more
                // connection has been accepted and dispatched.
                while (_fechar.Equals(false))
                {
                    clienteSocket = tcpSincroRemota.AcceptSocket();
                    SincronizacaoRemota sincronizacaoRemota = new SincronizacaoRemota(clienteSocket);
                    Thread thrTrataConexao = new Thread(new ThreadStart(sincronizacaoRemota.TratarSolicitacao));
                    thrTrataConexao.Start();
                }
                tcpSincroRemota.Stop();
            }
            catch (Exception ex)
            {
                // The caller runs this on its own thread, so the error goes to the trace.
                Trace.WriteLine("Servidor de sincronização remota (porta 2081) parado: " + ex.Message);
            }
        }
    }
}
