// Stand-in for Oracle's managed client: a transaction, handed on to MariaDB's.
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleTransaction : DbTransaction
    {
        private readonly OracleConnection _conexao;

        internal OracleTransaction(OracleConnection conexao, MySqlTransaction transacao)
        {
            _conexao = conexao;
            Interna = transacao;
        }

        internal MySqlTransaction Interna { get; }

        protected override DbConnection DbConnection => _conexao;

        public override IsolationLevel IsolationLevel => Interna.IsolationLevel;

        public override void Commit() => Interna.Commit();

        /// <summary>
        /// Oracle's transaction also has Save and Rollback by savepoint name; this stub has
        /// neither.
        /// </summary>
        public override void Rollback() => Interna.Rollback();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Interna.Dispose();
            base.Dispose(disposing);
        }
    }
}
