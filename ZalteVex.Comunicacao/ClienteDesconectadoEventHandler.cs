/*
 * Delegate for handlers of a client-disconnected event, taking ClienteDesconectadoEventArgs.
 */
namespace ZalteVex.Comunicacao
{
    public delegate void ClienteDesconectadoEventHandler (object sender, ClienteDesconectadoEventArgs e);
}
