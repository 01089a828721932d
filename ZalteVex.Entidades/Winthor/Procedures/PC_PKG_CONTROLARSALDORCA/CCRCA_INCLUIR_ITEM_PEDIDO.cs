namespace ZalteVex.Entidades.Winthor.Procedures.PC_PKG_CONTROLARSALDORCA
{
    /// <summary>
    /// Posts the RCA balance of one order item.
    /// </summary>
    public class CCRCA_INCLUIR_ITEM_PEDIDO : Procedure
    {
        public decimal P_CODFUNCLANC { get; set; }

        public decimal P_CODPROD { get; set; }

        public decimal? P_CODUSUR { get; set; }

        public decimal P_NUMPED { get; set; }

        public decimal P_NUMSEQ { get; set; }

        public decimal P_ROTINALANC { get; set; }
    }
}
