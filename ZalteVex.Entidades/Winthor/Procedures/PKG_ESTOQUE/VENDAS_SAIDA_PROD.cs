namespace ZalteVex.Entidades.Winthor.Procedures.PKG_ESTOQUE
{
    /// <summary>
    /// Moves one product of a production output transaction out of stock.
    /// </summary>
    public class VENDAS_SAIDA_PROD : Procedure
    {
        public decimal pnNUMTRANSACAO { get; set; }

        public string psECANCELAMENTO { get; set; }

        public decimal pnCODPROD { get; set; }
    }
}
