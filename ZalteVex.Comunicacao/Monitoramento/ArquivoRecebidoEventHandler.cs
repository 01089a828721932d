/*
 * Delegate for handlers notified of a received file through ArquivoRecebidoEventArgs.
 */
namespace ZalteVex.Comunicacao.Monitoramento
{
    public delegate void ArquivoRecebidoEventHandler(object sender, ArquivoRecebidoEventArgs e);
}
