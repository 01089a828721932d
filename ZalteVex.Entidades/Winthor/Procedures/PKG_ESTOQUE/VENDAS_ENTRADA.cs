namespace ZalteVex.Entidades.Winthor.Procedures.PKG_ESTOQUE
{
    /// <summary>
    /// Moves the stock of an entry transaction's movements in; Retorno is the number of products moved.
    /// </summary>
    public class VENDAS_ENTRADA : Procedure
    {
        public decimal pnNUMTRANSACAO { get; set; }

        public string psECANCELAMENTO { get; set; }

        public decimal Retorno { get; set; }
    }
}
