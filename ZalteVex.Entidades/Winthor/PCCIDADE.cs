namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Cities with their IBGE code.
    /// </summary>
    public class PCCIDADE : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Codcidade { get; set; }
        public decimal? Codibge { get; set; }
    }
}
