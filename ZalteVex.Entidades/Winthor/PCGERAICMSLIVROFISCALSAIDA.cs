namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Whether outgoing ICMS goes to the fiscal book, per product and branch.
    /// </summary>
    public class PCGERAICMSLIVROFISCALSAIDA : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public string Codfilial { get; set; }
        public decimal? Codprod { get; set; }
        public string Geraicmslivrofiscal { get; set; }
    }
}
