namespace ZalteVex.Entidades.Winthor.Procedures.FISCAL
{
    /// <summary>
    /// Works out PIS/COFINS of a sale transaction.
    /// </summary>
    public class CALCULARPISCOFINS_VENDA : Procedure
    {
        public decimal NUMTRANSACAO { get; set; }
    }
}
