using System.Linq;
using ZalteVex.Entidades.Winthor;
using ZalteVex.Persistencia;

namespace ZalteVex.Integracao.Importadores
{
    /// <summary>
    /// The ERP's system parameters: the single PCCONSUM row.
    /// </summary>
    public static class ParametrosDoSistema
    {
        public static PCCONSUM ObterParametros(IPersistencia persistencia)
        {
            return persistencia.CarregarLista(new PCCONSUM()).First();
        }
    }
}
