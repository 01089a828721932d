/*
 * Holds one rebate fund row. Numverba is a plain decimal that starts at 0, and Codconta may be
 * null.
 */
namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Rebate funds.
    /// </summary>
    public class PCVERBA : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal Numverba { get; set; }
        public decimal? Codconta { get; set; }
    }
}
