namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Mobile top-up and bill carriers, with their account and supplier.
    /// </summary>
    public class PCOPERADORACEL : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Codconta { get; set; }
        public decimal? Codfornec { get; set; }
        public decimal? Codoperrecargacel { get; set; }
        public string Histcompl { get; set; }
        public decimal? Percdesc { get; set; }
        public decimal? Prazo { get; set; }
    }
}
