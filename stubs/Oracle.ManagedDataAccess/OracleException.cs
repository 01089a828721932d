// Stand-in for Oracle's managed client: an error of the database. MariaDB's errors come wrapped in
// it; the two the callers tell apart carry Oracle's number and message (ORA-02289, ORA-08004).
using System;
using System.Data.Common;
using MySqlConnector;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleException : DbException
    {
        private OracleException(int numero, string mensagem, Exception interna)
            : base(mensagem, interna)
        {
            Number = numero;
        }

        /// <summary>Oracle's error number (ORA-nnnnn) where one is mapped, else MariaDB's.</summary>
        public int Number { get; }

        // MariaDB's ER_UNKNOWN_SEQUENCES ("X.NEXTVAL" of a missing X) and ER_SEQUENCE_RUN_OUT.
        private const int ErroSequenciaDesconhecida = 4091, ErroSequenciaEsgotada = 4084;

        internal static OracleException DoMariaDB(MySqlException ex)
        {
            switch (ex.Number)
            {
                case ErroSequenciaDesconhecida:
                    return new OracleException(2289, "ORA-02289: sequence does not exist", ex);
                case ErroSequenciaEsgotada:
                    return new OracleException(8004, "ORA-08004: sequence exceeds MAXVALUE and cannot be instantiated", ex);
                default:
                    return new OracleException(ex.Number, ex.Message, ex);
            }
        }
    }
}
