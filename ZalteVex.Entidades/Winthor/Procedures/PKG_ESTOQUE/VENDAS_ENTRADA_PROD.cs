namespace ZalteVex.Entidades.Winthor.Procedures.PKG_ESTOQUE
{
    /// <summary>
    /// Moves one product of a production input transaction into stock.
    /// </summary>
    public class VENDAS_ENTRADA_PROD : Procedure
    {
        public decimal pnNUMTRANSACAO { get; set; }

        public string psECANCELAMENTO { get; set; }

        public decimal pnCODPROD { get; set; }

        public string psAPENAS_QTEST_QTESTGER { get; set; }
    }
}
