/*
 * Contract for importing an export schema's data through a supplied persistence object.
 */
using ZalteVex.Persistencia;

namespace ZalteVex.Integracao
{
    public interface IImportadorDeDados
    {
        void Importar(EsquemaExportacao informacoes, IPersistencia persistencia);
    }
}
