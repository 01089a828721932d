/*
 * Parameters of the package function SOMAR_UM; Retorno receives the value the function returns.
 */
using ZalteVex.Entidades;

namespace ZalteVex.Tests.Persistencia.PKG_TESTEPERSISTENCIA
{
    public class SOMAR_UM : Procedure
    {
        public decimal PVALOR { get; set; }
        public decimal Retorno { get; set; }
    }
}
