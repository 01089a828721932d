/*
 * Contract for validators that check an export schema, writing problems into a builder and
 * exposing the persistence they use.
 */
using ZalteVex.Persistencia;
using System.Text;

namespace ZalteVex.Integracao
{
    public interface IValidadorPedido
    {
        bool Validar(EsquemaExportacao informacoes, StringBuilder mensagem);
        IPersistencia Persistencia { get; set; }
    }
}
