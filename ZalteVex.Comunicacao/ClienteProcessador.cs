/*
 * Cliente whose message processor is a TProcessador created here and linked back to this client
 * before reading starts.
 */
using System.Net.Sockets;

namespace ZalteVex.Comunicacao
{
    public class ClienteProcessador<TProcessador>:Cliente where TProcessador :IProcessadorDeMensagens
    {
        public TProcessador Processador 
        {
            get
            {
                return (TProcessador)_processador;
            }
        }
    
        public ClienteProcessador(TcpClient cliente)
            : base(cliente)
        {
            // The first public constructor of TProcessador must take no parameters.
            _processador = (IProcessadorDeMensagens)typeof(TProcessador).GetConstructors()[0].Invoke(null);
            Processador.DefinirCliente(this);
        }
    }
}
