/*
 * Holds one payment plan row, with only a nullable Codplpag besides the identification.
 */
namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Payment plans.
    /// </summary>
    public class PCPLPAG : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Codplpag { get; set; }
    }
}
