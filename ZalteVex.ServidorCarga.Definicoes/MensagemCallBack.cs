/*
 * A remotable callback that receives status messages from an AtualizadorDeCaixa and raises them as
 * RegistrarMensagem. The constructor registers Responder with the updater when one is given.
 * Dispose registers null to detach and ignores any error this raises.
 */
using System;
using System.Runtime.Remoting.Messaging;

namespace ZalteVex.ServidorCarga.Definicoes
{
    public class MensagemCallBack : MarshalByRefObject, IDisposable
    {
        AtualizadorDeCaixa _atualizador;
        public MensagemCallBack(AtualizadorDeCaixa atualizador)
        {
            _atualizador = atualizador;
            if (atualizador != null) atualizador.RegistrarEvento(Responder);
        }

        public event RegistrarMensagem RegistrarMensagem;

        /// <summary>
        /// OneWay lets the remote caller continue without waiting for the listeners, and the caller
        /// never sees their exceptions.
        /// </summary>
        [OneWay]
        public void Responder(string texto, int percentual)
        {
            if (RegistrarMensagem != null)
                RegistrarMensagem(texto, percentual);
        }

        public void Dispose()
        {
            if (_atualizador != null)
                try
                {
                    _atualizador.RegistrarEvento(null);
                }
                catch { }
        }
    }
}
