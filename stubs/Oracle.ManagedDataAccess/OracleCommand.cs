// Stand-in for Oracle's managed client: a command, run on MariaDB (sql_mode=ORACLE) through
// MySqlConnector. Before it runs, ":name" binds become "@name" (outside literals and comments) and
// every CREATE TABLE gets the invisible ROWID column each Oracle row has. A stored procedure
// ("PKG.PROC") is run as "CALL PKG.PROC(...)" with user variables for its OUT parameters, which are
// then read back: MySqlConnector's own procedure mode would read "PKG.PROC" as database.procedure.
// "INSERT ... RETURNING col INTO :p" runs as MariaDB's "INSERT ... RETURNING col", whose row gives p.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleCommand : DbCommand
    {
        private const string ColunaRowid = "ROWID BIGINT NOT NULL INVISIBLE AUTO_INCREMENT UNIQUE";

        private static readonly Regex CriacaoDeTabela = new Regex(
            @"\bCREATE\s+TABLE\s+((?:IF\s+NOT\s+EXISTS\s+)?[\w$#.""]+)\s*(?:(\()|(?=AS\b|SELECT\b))",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private static readonly Regex RetornoDeInsercao = new Regex(
            @"\s+RETURNING\s+([\w$#]+)\s+INTO\s+:([\w$#]+)\s*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private readonly OracleParameterCollection _parametros = new OracleParameterCollection();

        public override string CommandText { get; set; } = string.Empty;

        public override int CommandTimeout { get; set; }

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public bool BindByName { get; set; }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new OracleConnection Connection { get; set; }

        public new OracleParameterCollection Parameters => _parametros;

        protected override DbConnection DbConnection
        {
            get => Connection;
            set => Connection = (OracleConnection)value;
        }

        /// <summary>Not needed to run: a command joins its connection's open transaction.</summary>
        protected override DbTransaction DbTransaction { get; set; }

        protected override DbParameterCollection DbParameterCollection => _parametros;

        protected override DbParameter CreateDbParameter() => new OracleParameter();

        public override void Cancel() { }

        public override void Prepare() { }

        public override int ExecuteNonQuery()
        {
            Match retorno = CommandType == CommandType.Text ? RetornoDeInsercao.Match(CommandText) : Match.Empty;
            using (MySqlCommand cmd = CriarComandoDoMariaDB())
            {
                try
                {
                    if (retorno.Success)
                        return LerRetorno(cmd, retorno.Groups[2].Value);
                    int linhas = cmd.ExecuteNonQuery();
                    LerParametrosDeSaida();
                    return linhas;
                }
                catch (MySqlException ex)
                {
                    throw OracleException.DoMariaDB(ex);
                }
            }
        }

        public override object ExecuteScalar()
        {
            using (OracleDataReader leitor = ExecuteReader())
                return leitor.Read() ? leitor.GetValue(0) : null;
        }

        public new OracleDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);

        private OracleDataReader ExecuteReader(CommandBehavior behavior)
        {
            MySqlCommand cmd = CriarComandoDoMariaDB();
            try
            {
                return new OracleDataReader(cmd, cmd.ExecuteReader(behavior));
            }
            catch (MySqlException ex)
            {
                cmd.Dispose();
                throw OracleException.DoMariaDB(ex);
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => ExecuteReader(behavior);

        private MySqlCommand CriarComandoDoMariaDB()
        {
            if (Connection == null)
                throw new InvalidOperationException("Connection must not be null");
            var cmd = new MySqlCommand { Connection = Connection.Interna, CommandTimeout = CommandTimeout };
            if (CommandType == CommandType.StoredProcedure)
                cmd.CommandText = ChamadaDeProcedimento(cmd);
            else
                cmd.CommandText = TrocarBinds(AcrescentarRowid(RetornoDeInsercao.Replace(CommandText, " RETURNING $1")), cmd);
            return cmd;
        }

        private static string NomeDeSaida(OracleParameter p) => "@__saida_" + p.ParameterName;

        private static bool EhDeSaida(OracleParameter p) => p.Direction != ParameterDirection.Input;

        /// <summary>
        /// "SET @__saida_x = @x; ... CALL NOME(@a, @__saida_x, ...)" in the parameters' order; a
        /// ReturnValue parameter makes it "SET @__saida_r = NOME(...)" (a function).
        /// </summary>
        private string ChamadaDeProcedimento(MySqlCommand cmd)
        {
            var texto = new StringBuilder();
            var argumentos = new List<string>();
            OracleParameter retorno = null;
            foreach (OracleParameter p in _parametros)
            {
                if (p.Direction == ParameterDirection.ReturnValue) { retorno = p; continue; }
                if (p.Direction != ParameterDirection.Output)
                    cmd.Parameters.Add(ParametroDoMariaDB("@" + p.ParameterName, p));
                if (p.Direction == ParameterDirection.InputOutput)
                    texto.Append("SET ").Append(NomeDeSaida(p)).Append(" = @").Append(p.ParameterName).Append(";\n");
                argumentos.Add(EhDeSaida(p) ? NomeDeSaida(p) : "@" + p.ParameterName);
            }
            string chamada = CommandText + "(" + string.Join(", ", argumentos) + ")";
            if (retorno != null)
                texto.Append("SET ").Append(NomeDeSaida(retorno)).Append(" = ").Append(chamada);
            else
                texto.Append("CALL ").Append(chamada);
            return texto.ToString();
        }

        private void LerParametrosDeSaida()
        {
            if (CommandType != CommandType.StoredProcedure)
                return;
            OracleParameter[] saidas = _parametros.Cast<OracleParameter>().Where(EhDeSaida).ToArray();
            if (saidas.Length == 0)
                return;
            using (var cmd = new MySqlCommand("SELECT " + string.Join(", ", saidas.Select(NomeDeSaida)), Connection.Interna))
            using (var leitor = new OracleDataReader(null, cmd.ExecuteReader()))
            {
                leitor.Read();
                for (int i = 0; i < saidas.Length; i++)
                    saidas[i].Value = leitor.GetValue(i);
            }
        }

        /// <summary>Runs "... RETURNING col" and puts the value of its row into the parameter.</summary>
        private int LerRetorno(MySqlCommand cmd, string parametro)
        {
            using (MySqlDataReader leitor = cmd.ExecuteReader())
            {
                int linhas = 0;
                for (; leitor.Read(); linhas++)
                    _parametros[parametro].Value = leitor.GetValue(0);
                return linhas;
            }
        }

        private static string AcrescentarRowid(string texto)
        {
            return CriacaoDeTabela.Replace(texto, m =>
                "CREATE TABLE " + m.Groups[1].Value + " (" + ColunaRowid + (m.Groups[2].Success ? ", " : ") "));
        }

        /// <summary>
        /// Each ":name" outside quotes and comments (not ":=") becomes "@name" with the parameter
        /// of that name; when none has it and binding is by position (Oracle's default), the n-th
        /// bind takes the n-th parameter. Without parameters the text is left as is (":NEW" in a
        /// trigger body stays).
        /// </summary>
        private string TrocarBinds(string texto, MySqlCommand cmd)
        {
            if (_parametros.Count == 0)
                return texto;
            var resultado = new StringBuilder(texto.Length);
            int posicao = 0;
            for (int i = 0; i < texto.Length; i++)
            {
                char c = texto[i];
                int fim = FimDeTrechoLiteral(texto, i);
                if (fim > i)
                {
                    resultado.Append(texto, i, fim - i);
                    i = fim - 1;
                    continue;
                }
                if (c == ':' && i + 1 < texto.Length && (char.IsLetterOrDigit(texto[i + 1]) || texto[i + 1] == '_')
                    && (i == 0 || !(char.IsLetterOrDigit(texto[i - 1]) || texto[i - 1] == '_' || texto[i - 1] == ':')))
                {
                    int j = i + 1;
                    while (j < texto.Length && (char.IsLetterOrDigit(texto[j]) || texto[j] == '_' || texto[j] == '$' || texto[j] == '#'))
                        j++;
                    string nome = texto.Substring(i + 1, j - i - 1);
                    int indice = _parametros.IndexOf(nome);
                    if (indice < 0 && !BindByName && posicao < _parametros.Count)
                        indice = posicao;
                    posicao++;
                    if (indice >= 0)
                    {
                        if (!cmd.Parameters.Contains("@" + nome))
                            cmd.Parameters.Add(ParametroDoMariaDB("@" + nome, _parametros[indice]));
                        resultado.Append('@').Append(nome);
                        i = j - 1;
                        continue;
                    }
                }
                resultado.Append(c);
            }
            return resultado.ToString();
        }

        /// <summary>End of a '...' or "..." literal, -- or /* */ comment starting at i; else i.</summary>
        private static int FimDeTrechoLiteral(string texto, int i)
        {
            char c = texto[i];
            if (c == '\'' || c == '"')
            {
                int j = i + 1;
                while (j < texto.Length)
                {
                    if (texto[j] == c)
                    {
                        if (j + 1 < texto.Length && texto[j + 1] == c) { j += 2; continue; }
                        return j + 1;
                    }
                    j++;
                }
                return texto.Length;
            }
            if (c == '-' && i + 1 < texto.Length && texto[i + 1] == '-')
            {
                int fim = texto.IndexOf('\n', i);
                return fim < 0 ? texto.Length : fim;
            }
            if (c == '/' && i + 1 < texto.Length && texto[i + 1] == '*')
            {
                int fim = texto.IndexOf("*/", i + 2, StringComparison.Ordinal);
                return fim < 0 ? texto.Length : fim + 2;
            }
            return i;
        }

        private static MySqlParameter ParametroDoMariaDB(string nome, DbParameter p)
        {
            return new MySqlParameter(nome, p.Value ?? DBNull.Value) { DbType = p.DbType };
        }
    }
}
