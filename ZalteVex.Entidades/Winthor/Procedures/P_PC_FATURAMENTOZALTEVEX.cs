namespace ZalteVex.Entidades.Winthor.Procedures
{
    /// <summary>
    /// Invoices an order in the database: creates its pre-invoice rows and answers OK or the error in AMSGRETORNO.
    /// </summary>
    public class P_PC_FATURAMENTOZALTEVEX : Procedure
    {
        public decimal? PNUMPEDIDO { get; set; }

        public string AMSGRETORNO { get; set; }
    }
}
