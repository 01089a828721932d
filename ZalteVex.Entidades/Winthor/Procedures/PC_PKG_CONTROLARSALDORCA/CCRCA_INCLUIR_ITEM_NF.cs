namespace ZalteVex.Entidades.Winthor.Procedures.PC_PKG_CONTROLARSALDORCA
{
    /// <summary>
    /// Posts the RCA balance of one invoiced item.
    /// </summary>
    public class CCRCA_INCLUIR_ITEM_NF : Procedure
    {
        public decimal P_CODFUNCLANC { get; set; }

        public decimal P_CODPROD { get; set; }

        public decimal? P_CODUSUR { get; set; }

        public decimal P_NUMTRANSVENDA { get; set; }

        public decimal P_NUMSEQ { get; set; }

        public decimal P_ROTINALANC { get; set; }
    }
}
