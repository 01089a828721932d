namespace ZalteVex.SincronizacaoRemota.Dominio
{
    /// <summary>
    /// Sincronizar copies the checkouts' sales into the central database before answering their
    /// status; ConsultaVenda only compares them.
    /// </summary>
    public enum TipoComando
    {
        Sincronizar,
        ConsultaVenda
    }
}
