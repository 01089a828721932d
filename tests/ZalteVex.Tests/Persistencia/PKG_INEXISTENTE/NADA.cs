/*
 * Parameterless Procedure for which every existence check is expected to return false.
 */
using ZalteVex.Entidades;

namespace ZalteVex.Tests.Persistencia.PKG_INEXISTENTE
{
    public class NADA : Procedure
    {
    }
}
