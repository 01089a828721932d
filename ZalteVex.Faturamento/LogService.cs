using System.Diagnostics;

namespace ZalteVex.Faturamento
{
    /// <summary>
    /// The service has no tray to show its messages, so they go to the event log under the same
    /// source the service uses for its stop errors.
    /// </summary>
    class LogService : IServiceRuntimeMensagens
    {
        public void onSendMessage(string message)
        {
            EventLog.WriteEntry("ZalteVex.Faturamento.exe", message, EventLogEntryType.Information);
        }
    }
}
