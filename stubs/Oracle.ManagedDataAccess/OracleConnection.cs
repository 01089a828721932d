// Stand-in for Oracle's managed client (no Oracle server or net48 client here): a connection that
// hands on to MariaDB (sql_mode=ORACLE) through MySqlConnector. The connect descriptor's HOST and
// PORT become the server, User Id becomes both the MariaDB user and the database (an Oracle user is
// its schema); the service name / SID is ignored.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleConnection : DbConnection
    {
        private string _stringDeConexao = string.Empty;

        public OracleConnection() { Interna = new MySqlConnection(); }

        public OracleConnection(string connectionString) : this()
        {
            ConnectionString = connectionString;
        }

        internal MySqlConnection Interna { get; }

        public override string ConnectionString
        {
            get => _stringDeConexao;
            set
            {
                _stringDeConexao = value ?? string.Empty;
                Interna.ConnectionString = ConverterStringDeConexao(_stringDeConexao);
            }
        }

        public override string Database => Interna.Database;

        /// <summary>
        /// This gives the host MySqlConnector connects to, not the Data Source text of the
        /// connection string that Oracle's connection returns.
        /// </summary>
        public override string DataSource => Interna.DataSource;

        /// <summary>
        /// This reports the MariaDB server's version string, not the Oracle release that Oracle's
        /// connection reports.
        /// </summary>
        public override string ServerVersion => Interna.ServerVersion;

        public override ConnectionState State => Interna.State;

        public override void ChangeDatabase(string databaseName) => Interna.ChangeDatabase(databaseName);

        public override void Open()
        {
            try
            {
                Interna.Open();
            }
            catch (MySqlException ex)
            {
                throw OracleException.DoMariaDB(ex);
            }
        }

        public override void Close() => Interna.Close();

        public new OracleTransaction BeginTransaction() => (OracleTransaction)BeginDbTransaction(IsolationLevel.ReadCommitted);

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new OracleTransaction(this, Interna.BeginTransaction(isolationLevel));
        }

        public new OracleCommand CreateCommand() => new OracleCommand { Connection = this };

        protected override DbCommand CreateDbCommand() => CreateCommand();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Interna.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// "Data Source=(DESCRIPTION=...(HOST=h)(PORT=p)...);User Id=u;Password=s" (or an easy-connect
        /// "h:p/servico") becomes "Server=h;Port=p;User ID=U;Database=U;Password=s". The user is
        /// upper-cased as Oracle does with an unquoted name. Commands join the open transaction
        /// without being given it, as with Oracle.
        /// </summary>
        private static string ConverterStringDeConexao(string stringDeConexao)
        {
            var destino = new MySqlConnectionStringBuilder
            {
                Port = 1521,
                AllowUserVariables = true,
                IgnoreCommandTransaction = true,
                SslMode = MySqlSslMode.None
            };
            foreach (KeyValuePair<string, string> par in LerPares(stringDeConexao))
            {
                // Only Data Source, User Id and Password are read here; any other key, such as
                // Pooling, Min Pool Size or Connection Timeout, is dropped without error, whereas
                // Oracle's client applies it.
                switch (par.Key.Replace(" ", string.Empty).ToLowerInvariant())
                {
                    case "datasource":
                        DefinirServidor(destino, par.Value);
                        break;
                    case "userid":
                        destino.UserID = par.Value.ToUpperInvariant();
                        destino.Database = destino.UserID;
                        break;
                    case "password":
                        destino.Password = par.Value;
                        break;
                }
            }
            return destino.ConnectionString;
        }

        private static void DefinirServidor(MySqlConnectionStringBuilder destino, string fonte)
        {
            Match host = Regex.Match(fonte, @"\(\s*HOST\s*=\s*([^)\s]+)\s*\)", RegexOptions.IgnoreCase);
            if (host.Success)
            {
                destino.Server = host.Groups[1].Value;
                Match porta = Regex.Match(fonte, @"\(\s*PORT\s*=\s*(\d+)\s*\)", RegexOptions.IgnoreCase);
                if (porta.Success)
                    destino.Port = uint.Parse(porta.Groups[1].Value);
                return;
            }
            Match simples = Regex.Match(fonte.Trim(), @"^(?://)?([^:/]+)(?::(\d+))?");
            destino.Server = simples.Groups[1].Value;
            if (simples.Groups[2].Success)
                destino.Port = uint.Parse(simples.Groups[2].Value);
        }

        /// <summary>Splits "k=v;k=v" at the semicolons outside parentheses and quotes.</summary>
        private static IEnumerable<KeyValuePair<string, string>> LerPares(string texto)
        {
            int nivel = 0, inicio = 0;
            char aspa = '\0';
            for (int i = 0; i <= texto.Length; i++)
            {
                char c = i < texto.Length ? texto[i] : ';';
                if (aspa != '\0') { if (c == aspa) aspa = '\0'; continue; }
                if (c == '"' || c == '\'') aspa = c;
                else if (c == '(') nivel++;
                else if (c == ')') nivel--;
                else if (c == ';' && nivel <= 0)
                {
                    string parte = texto.Substring(inicio, i - inicio);
                    inicio = i + 1;
                    int igual = parte.IndexOf('=');
                    if (igual > 0)
                        yield return new KeyValuePair<string, string>(parte.Substring(0, igual).Trim(), parte.Substring(igual + 1).Trim().Trim('"', '\''));
                }
            }
        }
    }
}
