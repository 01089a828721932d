/*
 * Delegate for handlers of a client-connected event, taking ClienteConectadoEventArgs.
 */
namespace ZalteVex.Comunicacao
{
    public delegate void ClienteConectadoEventHandler(object sender, ClienteConectadoEventArgs e);
}
