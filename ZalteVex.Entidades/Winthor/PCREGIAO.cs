/*
 * Holds one price region row, with only a nullable Numregiao besides the identification.
 */
namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Price regions.
    /// </summary>
    public class PCREGIAO : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Numregiao { get; set; }
    }
}
