namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Registered gift cards.
    /// </summary>
    public class PCCADGIFTCARD : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public string Numgiftcard { get; set; }
    }
}
