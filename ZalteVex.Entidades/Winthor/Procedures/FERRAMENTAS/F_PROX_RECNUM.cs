namespace ZalteVex.Entidades.Winthor.Procedures.FERRAMENTAS
{
    /// <summary>
    /// Next entry number (PCLANC.RECNUM).
    /// </summary>
    public class F_PROX_RECNUM : Procedure
    {
        public decimal Retorno { get; set; }
    }
}
