namespace ZalteVex.Entidades.Winthor.Procedures
{
    /// <summary>
    /// Assembles a basket kit of a branch; PMSG answers OK or the error.
    /// </summary>
    public class MONTAR_CB : Procedure
    {
        public string PCODFILIAL { get; set; }

        public string PCODFILIALNF { get; set; }

        public string PCODFILIALRETIRA { get; set; }

        public decimal PCODPROD { get; set; }

        public string PORIGEMPED { get; set; }

        public decimal PQT { get; set; }

        public string PMSG { get; set; }
    }
}
