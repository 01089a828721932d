namespace ZalteVex.Utilidades
{
    /// <summary>
    /// Timing lines of the package processing, written to the PERFORMANCE log while _logAtivo is
    /// set.
    /// </summary>
    public static class LogPerformance
    {
        public static bool _logAtivo;
        private static LogFaturamento _log;

        public static void InitializePerformanceLog()
        {
            _log = new LogFaturamento("PERFORMANCE", TipoLogFaturamento.resumo);
        }

        public static void write(string texto)
        {
            if (_logAtivo && _log != null)
            {
                _log.Adicionar(texto);
                _log.Gravar();
            }
        }
    }
}
