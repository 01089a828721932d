/*
 * Delegate for handlers of NovosArquivos, which receive the affected file paths.
 */
namespace ZalteVex.Comunicacao
{
    public delegate void MonitoramentoDiretorioEventHandler(object sender, MonitoramentoDiretorioEventArgs e);
}
