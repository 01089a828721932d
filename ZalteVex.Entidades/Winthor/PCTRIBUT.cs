/*
 * Holds one tax figure row: a nullable Codst and one string flag column.
 */
namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Tax figures.
    /// </summary>
    public class PCTRIBUT : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Codst { get; set; }
        public string Geraricmslivrofiscal { get; set; }
    }
}
