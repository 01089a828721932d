/*
 * Event data holding the raw bytes of one received message together with the Cliente that received
 * it.
 */
using System;
using System.Text;

namespace ZalteVex.Comunicacao
{
    public class MensagemRecebidaEventArgs:ClienteConectadoEventArgs
    {
        #region Variáveis
        private byte[] _valorRecebido;
        #endregion

        #region Propriedades
        /// <summary>
        /// Returns the stored array itself, not a copy.
        /// </summary>
        public byte[] ValorRecebido 
        {
            get { return _valorRecebido; }
        }

        /// <summary>
        /// Decoded as UTF-8 on every read, with NUL characters removed.
        /// </summary>
        public string StringRecebida
        {
            get { return Encoding.UTF8.GetString(_valorRecebido).Replace("\0",String.Empty); }
        }
        #endregion

        public MensagemRecebidaEventArgs(Cliente cliente, byte[] valorRecebido):base(cliente)
        {
            _valorRecebido = valorRecebido;
        }
    }
}
