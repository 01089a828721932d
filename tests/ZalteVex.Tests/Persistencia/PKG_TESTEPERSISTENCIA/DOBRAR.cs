/*
 * Parameters of the package procedure DOBRAR; PDOBRO and PMSG receive its OUT values after
 * ExecutarProcedure.
 */
using ZalteVex.Entidades;

namespace ZalteVex.Tests.Persistencia.PKG_TESTEPERSISTENCIA
{
    public class DOBRAR : Procedure
    {
        public decimal PVALOR { get; set; }
        public string PNOME { get; set; }
        public decimal? PDOBRO { get; set; }
        public string PMSG { get; set; }
    }
}
