/*
 * Adds the exception that ended the client's reading loop; ErroEncerramento is null after a normal
 * disconnection, a close request or a thread abort.
 */
using System;

namespace ZalteVex.Comunicacao
{
    public class ClienteDesconectadoEventArgs : ClienteConectadoEventArgs 
    {
        private Exception _erroEncerramento;

        public Exception ErroEncerramento
        {
            get
            {
                return _erroEncerramento;
            }
        }

        public ClienteDesconectadoEventArgs(Cliente cliente, Exception erroEncerramento)
            : base(cliente)
        {
            _erroEncerramento = erroEncerramento;
        }
    }
}
