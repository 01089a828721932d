/*
 * Subclass of Servidor whose CriarCliente override wraps each TcpClient it receives in a
 * ClienteProcessador typed by TProcessador.
 */
using System.Net.Sockets;

namespace ZalteVex.Comunicacao
{
    public class ServidorProcessador<TProcessador> : Servidor where TProcessador : IProcessadorDeMensagens
    {
        public ServidorProcessador(string endereco, int porta) : base(endereco, porta) { }

        protected override Cliente CriarCliente(TcpClient tcpClient)
        {
            // The server's own TProcessador is passed on, so its clients share one processor type.
            return new ClienteProcessador<TProcessador>(tcpClient);
        }


    }
}
