/*
 * Holds one per-branch product row. Codfilial is a string and Codprod a nullable decimal, and the
 * two flag columns are plain strings.
 */
namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Product settings per branch.
    /// </summary>
    public class PCPRODFILIAL : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public string Codfilial { get; set; }
        public decimal? Codprod { get; set; }
        public string Controlanumserie { get; set; }
        public string Geraicmslivrofiscal { get; set; }
    }
}
