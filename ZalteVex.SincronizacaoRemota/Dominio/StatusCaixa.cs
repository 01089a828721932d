namespace ZalteVex.SincronizacaoRemota.Dominio
{
    /// <summary>
    /// Answer of the sync server for one checkout: sales on the checkout (Remoto) and in the
    /// central database (Local), the share received, or the error met.
    /// </summary>
    public class StatusCaixa
    {
        public int NumCaixa { get; set; }
        public string CodFilial { get; set; }
        public int PercentualRecebido { get; set; }
        public int Local { get; set; }
        public int Remoto { get; set; }
        public string Erro { get; set; }
    }
}
