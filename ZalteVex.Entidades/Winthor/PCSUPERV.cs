/*
 * Holds one supervisor row, with only a nullable Codsupervisor besides the identification.
 */
namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Supervisors.
    /// </summary>
    public class PCSUPERV : IEntidade
    {
        public string IdentificacaoDoRegistro { get; set; }

        public decimal? Codsupervisor { get; set; }
    }
}
