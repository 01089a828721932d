/*
 * Disposable processor that is given a Cliente, is handed received messages and can be waited on.
 */
using System;

namespace ZalteVex.Comunicacao
{
    public interface IProcessadorDeMensagens :IDisposable
    {
        void DefinirCliente(Cliente cliente);
        void ProcessarMensagem(MensagemRecebidaEventArgs mensagem);
        void AguardarProcessamento ();
    }
}
