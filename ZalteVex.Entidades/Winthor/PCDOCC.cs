namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Fiscal documents per fiscal code.
    /// </summary>
    public class PCDOCC : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public string Codfiscal { get; set; }
        public string Tipodoc { get; set; }
        public string Serie { get; set; }
    }
}
