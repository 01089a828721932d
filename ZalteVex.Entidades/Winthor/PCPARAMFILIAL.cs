namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Parameters per branch; the general ones have no branch.
    /// </summary>
    public class PCPARAMFILIAL : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public string Codfilial { get; set; }
        public string Nome { get; set; }
        public string Valor { get; set; }
    }
}
