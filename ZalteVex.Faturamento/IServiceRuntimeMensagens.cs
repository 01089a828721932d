/*
 * Callback contract through which the runtime hands text messages to a listener.
 */
namespace ZalteVex.Faturamento
{
    public interface IServiceRuntimeMensagens
    {
        void onSendMessage(string message);
    }
}
