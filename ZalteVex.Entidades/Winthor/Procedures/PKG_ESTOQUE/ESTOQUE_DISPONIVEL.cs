namespace ZalteVex.Entidades.Winthor.Procedures.PKG_ESTOQUE
{
    /// <summary>
    /// A product's available stock in a branch.
    /// </summary>
    public class ESTOQUE_DISPONIVEL : Procedure
    {
        public decimal pnCODPROD { get; set; }

        public string psCODFILIAL { get; set; }

        public string psPROCESSO { get; set; }

        public decimal Retorno { get; set; }
    }
}
