namespace ZalteVex.Entidades.Winthor.Procedures.PKG_ESTOQUE
{
    /// <summary>
    /// Updates a product's storefront stock of a branch by a quantity.
    /// </summary>
    public class FRENTELOJA_ATUALIZAR_PCEST : Procedure
    {
        public decimal pnCODPROD { get; set; }

        public string psCODFILIAL { get; set; }

        public decimal pnQTDE { get; set; }

        public string psOPERACAO { get; set; }
    }
}
