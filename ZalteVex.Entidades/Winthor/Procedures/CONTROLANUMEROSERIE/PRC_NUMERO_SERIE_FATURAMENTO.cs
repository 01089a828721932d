namespace ZalteVex.Entidades.Winthor.Procedures.CONTROLANUMEROSERIE
{
    /// <summary>
    /// Moves the serial numbers of the PCMOV row with this ROWID; P_MENSAGEM answers OK or the error.
    /// </summary>
    public class PRC_NUMERO_SERIE_FATURAMENTO : Procedure
    {
        public string P_ROWID { get; set; }

        public string P_MENSAGEM { get; set; }
    }
}
