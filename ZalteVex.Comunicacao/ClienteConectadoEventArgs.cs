/*
 * Event data carrying the Cliente that raised the event; it is the base for the disconnection and
 * message arguments.
 */
using System;

namespace ZalteVex.Comunicacao
{
    public class ClienteConectadoEventArgs : EventArgs 
    {
        private Cliente _cliente;

        public Cliente Cliente
        {
            get
            {
                return _cliente;
            }
        }

        public ClienteConectadoEventArgs(Cliente cliente)
        {
            _cliente = cliente;
        }
    }
}
