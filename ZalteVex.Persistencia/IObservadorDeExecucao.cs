using System.Data;
using System.Text;

namespace ZalteVex.Persistencia
{
    /// <summary>
    /// Receives the commands a persistence runs and its messages.
    /// </summary>
    public interface IObservadorDeExecucao
    {
        void RegistrarComando(IDbCommand comando, IDataAdapter adaptador);

        void Registrar(StringBuilder registro);

        void Registrar(string registro);
    }
}
