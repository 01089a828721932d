namespace ZalteVex.Entidades.Winthor.Procedures.PKG_ESTOQUE
{
    /// <summary>
    /// Moves the stock of a sale transaction's movements out; Retorno is the number of products moved.
    /// </summary>
    public class VENDAS_SAIDA : Procedure
    {
        public decimal pnNUMTRANSACAO { get; set; }

        public string psECANCELAMENTO { get; set; }

        public decimal Retorno { get; set; }
    }
}
