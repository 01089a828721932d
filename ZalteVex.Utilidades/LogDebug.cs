namespace ZalteVex.Utilidades
{
    /// <summary>
    /// Switch of the billing's debug logging, set from the settings' MonitorarLog.
    /// </summary>
    public static class LogDebug
    {
        public static bool Ativo { get; set; }
    }
}
