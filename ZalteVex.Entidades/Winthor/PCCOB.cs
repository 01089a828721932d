namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Collection types (cash, slip, credit, ...).
    /// </summary>
    public class PCCOB : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public string Boleto { get; set; }
        public string Codcob { get; set; }
    }
}
