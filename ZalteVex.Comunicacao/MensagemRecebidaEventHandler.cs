/*
 * Delegate for handlers of a received-message event, taking MensagemRecebidaEventArgs.
 */
namespace ZalteVex.Comunicacao
{
    public delegate void MensagemRecebidaEventHandler(object sender, MensagemRecebidaEventArgs e);
}
