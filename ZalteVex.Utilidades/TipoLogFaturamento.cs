namespace ZalteVex.Utilidades
{
    /// <summary>
    /// How a LogFaturamento writes: resumo and Inicializar keep the added lines for Gravar;
    /// EstiloExcecao writes them only together with an exception.
    /// </summary>
    public enum TipoLogFaturamento
    {
        resumo,
        Inicializar,
        EstiloExcecao
    }
}
