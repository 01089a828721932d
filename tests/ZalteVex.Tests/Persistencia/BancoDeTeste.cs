using ZalteVex.Persistencia;
using ZalteVex.Persistencia.Oracle;

namespace ZalteVex.Tests.Persistencia
{
    /// <summary>
    /// The central stand-in database the test command starts (127.0.0.1:1521, user ZALTEVEX).
    /// </summary>
    internal static class BancoDeTeste
    {
        internal const string StringDeConexao =
            "Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=127.0.0.1)(PORT=1521))(CONNECT_DATA=(SERVICE_NAME=XE)));User Id=ZALTEVEX;Password=zaltevex";

        /// <summary>A connection on which the given tables are dropped and then created from their classes.</summary>
        internal static IPersistencia NovaConexao(params System.Type[] tabelas)
        {
            var persistencia = PersistenciaOracle.NovaInstancia(StringDeConexao);
            foreach (var tabela in tabelas)
            {
                persistencia.ExecutarScript("DROP TABLE IF EXISTS " + tabela.Name);
            }
            persistencia.ValidarObjetoNoBanco(tabelas, new ObservadorDeTeste());
            return persistencia;
        }
    }
}
