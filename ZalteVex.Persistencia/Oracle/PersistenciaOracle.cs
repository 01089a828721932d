/*
 * Runs each IPersistencia operation on the single connection the instance opens, writing SQL text
 * from the names Mapeamento derives and binding values as named parameters. NovoComando attaches
 * whatever transaction is open to each command, so IniciarTransacao, FinalizarTransacao and
 * CancelarTransacao decide which statements commit together. Loads go through Carregar or
 * CarregarListaVisao, which have TradutorDeFiltro turn the filters into a WHERE condition and
 * Mapeamento.Ler fill the objects. Persistir writes rows back by ROWID, and a row loaded with
 * campos writes back only those columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Oracle.ManagedDataAccess.Client;
using ZalteVex.Entidades;

namespace ZalteVex.Persistencia.Oracle
{
    /// <summary>
    /// IPersistencia on one Oracle connection, opened when the instance is made. Without an open
    /// transaction each command commits by itself.
    /// </summary>
    public class PersistenciaOracle : IPersistencia
    {
        /// <summary>
        /// Opened by the constructor and kept until Dispose; every command of the instance is
        /// created on it.
        /// </summary>
        private readonly OracleConnection _conexao;
        /// <summary>
        /// Null when no transaction is open; NovoComando copies it into each new command, so a
        /// command joins the transaction that is open at the moment it is created.
        /// </summary>
        private OracleTransaction _transacao;

        /// <summary>
        /// Open runs here, so an instance is only handed out with its connection already open; a
        /// failure to connect surfaces from NovaInstancia.
        /// </summary>
        private PersistenciaOracle(string stringDeConexao)
        {
            _conexao = new OracleConnection(stringDeConexao);
            _conexao.Open();
        }

        public static IPersistencia NovaInstancia(string stringDeConexao)
        {
            return new PersistenciaOracle(stringDeConexao);
        }

        public DateTime UltimaDataHora { get; private set; }

        public bool TransacaoAberta
        {
            get { return _transacao != null; }
        }

        /// <summary>
        /// The entidade argument is not used; with no filters, Carregar returns every row of the
        /// table.
        /// </summary>
        public List<T> CarregarLista<T>(T entidade) where T : IEntidade, new()
        {
            return Carregar<T>(null, new LambdaExpression[0]);
        }

        public List<T> CarregarLista<T>(Expression<Func<T, bool>> filtro) where T : IEntidade, new()
        {
            return Carregar<T>(null, new LambdaExpression[] { filtro });
        }

        public List<T> CarregarLista<T>(T entidade, Expression<Func<T, bool>> filtro) where T : IEntidade, new()
        {
            // As in the overload above, only the filter decides the rows; entidade is not read.
            return Carregar<T>(null, new LambdaExpression[] { filtro });
        }

        public List<T> CarregarLista<T>(T entidade, Expression<Func<T, object>> campos, params Expression<Func<T, bool>>[] filtros) where T : IEntidade, new()
        {
            // Carregar compares campos with property names, so campos names properties such as
            // Numped, not upper-case column names.
            return Carregar<T>(TradutorDeFiltro.Campos(campos), filtros);
        }

        public List<T> CarregarLista<T>(FiltroDinamico[] filtros) where T : IEntidade, new()
        {
            // Each FiltroDinamico carries its LambdaExpression, and Carregar passes them all on as
            // the filters of one query.
            return Carregar<T>(null, filtros.Select(f => f.Expressao));
        }

        /// <summary>SELECT ROWID, columns FROM table WHERE filters; campos null loads every column.</summary>
        private List<T> Carregar<T>(string[] campos, IEnumerable<LambdaExpression> filtros) where T : IEntidade, new()
        {
            // A name in campos that is not a mapped column is dropped from the select without any
            // error.
            var colunas = Mapeamento.Colunas(typeof(T)).Where(p => campos == null || campos.Contains(p.Name)).ToArray();
            using (var comando = NovoComando())
            {
                // For a class PCX with Numped and Data and one filter this gives SELECT ROWID,
                // NUMPED, DATA FROM PCX WHERE ...; the table name is the class name as written,
                // which unquoted Oracle reads upper-cased.
                comando.CommandText = "SELECT " + Mapeamento.Rowid + string.Concat(colunas.Select(p => ", " + Mapeamento.Coluna(p)))
                    + " FROM " + typeof(T).Name + Onde(comando, filtros);
                // Every property is accepted, since the select names only mapped columns.
                var lista = Mapeamento.Ler(comando, () => new T(), p => true);
                // Only a partial load records its columns, so a full load later updates every
                // column.
                if (campos != null)
                {
                    lista.ForEach(item => Mapeamento.RegistrarCamposCarregados(item, campos));
                }
                return lista;
            }
        }

        public int ContarRegistros<T>(Expression<Func<T, bool>> filtro) where T : IEntidade
        {
            using (var comando = NovoComando())
            {
                // Oracle returns COUNT(*) as a number that Convert.ToInt32 brings down to int.
                comando.CommandText = "SELECT COUNT(*) FROM " + typeof(T).Name + Onde(comando, new LambdaExpression[] { filtro });
                return Convert.ToInt32(comando.ExecuteScalar());
            }
        }

        private static string Onde(OracleCommand comando, IEnumerable<LambdaExpression> filtros)
        {
            var condicao = new TradutorDeFiltro(comando.Parameters).Traduzir(filtros);
            // When Traduzir gives null the query gets no WHERE clause and covers the whole table.
            return condicao == null ? string.Empty : " WHERE " + condicao;
        }

        public void Persistir(TipoPersistencia tipo, IEntidade entidade)
        {
            using (var comando = NovoComando())
            {
                // Stays null on Alterar, so only an insert reads a ROWID back.
                OracleParameter rowid = null;
                if (tipo == TipoPersistencia.Inserir)
                {
                    var colunas = Mapeamento.Colunas(entidade.GetType());
                    // For NUMPED and DATA this gives INSERT INTO X (NUMPED, DATA) VALUES (:NUMPED,
                    // :DATA) RETURNING ROWID INTO :IDENTIFICACAODOREGISTRO.
                    comando.CommandText = "INSERT INTO " + entidade.ObterNomeTabela() + " (" + string.Join(", ", colunas.Select(Mapeamento.Coluna))
                        + ") VALUES (" + string.Join(", ", colunas.Select(p => ":" + Mapeamento.Coluna(p))) + ") RETURNING " + Mapeamento.Rowid + " INTO :IDENTIFICACAODOREGISTRO";
                    AdicionarValores(comando, colunas, entidade);
                    rowid = comando.Parameters.Add(Mapeamento.Parametro("IDENTIFICACAODOREGISTRO", null, typeof(string)));
                    rowid.Direction = ParameterDirection.Output;
                    // A ROWID in its text form is 18 characters, so the output parameter is sized
                    // to hold it.
                    rowid.Size = 18;
                }
                else
                {
                    // Writes only the columns of a partial load, or all of them for a row loaded
                    // in full or made in code.
                    var colunas = Mapeamento.ColunasCarregadas(entidade);
                    // With IdentificacaoDoRegistro null the key binds as NULL, ROWID = NULL
                    // matches no row, and the UPDATE changes nothing without raising an error.
                    comando.CommandText = "UPDATE " + entidade.ObterNomeTabela() + " SET " + string.Join(", ", colunas.Select(p => Mapeamento.Coluna(p) + " = :" + Mapeamento.Coluna(p)))
                        + " WHERE " + Mapeamento.Rowid + " = :IDENTIFICACAODOREGISTRO";
                    AdicionarValores(comando, colunas, entidade);
                    // BindByName lets this key parameter come after the column values whatever its
                    // place in the text.
                    comando.Parameters.Add(Mapeamento.Parametro("IDENTIFICACAODOREGISTRO", entidade.IdentificacaoDoRegistro, typeof(string)));
                }
                comando.ExecuteNonQuery();
                if (rowid != null)
                {
                    // The new row's ROWID goes into the entity, so a later Alterar finds the row.
                    entidade.IdentificacaoDoRegistro = Convert.ToString(rowid.Value, CultureInfo.InvariantCulture);
                }
            }
        }

        private static void AdicionarValores(OracleCommand comando, PropertyInfo[] colunas, object entidade)
        {
            foreach (var propriedade in colunas)
            {
                comando.Parameters.Add(Mapeamento.Parametro(Mapeamento.Coluna(propriedade), propriedade.GetValue(entidade), propriedade.PropertyType));
            }
        }

        /// <summary>
        /// Calls do not nest: a second IniciarTransacao joins the open transaction, and the first
        /// FinalizarTransacao or CancelarTransacao ends the whole of it.
        /// </summary>
        public void IniciarTransacao()
        {
            if (_transacao == null)
            {
                _transacao = _conexao.BeginTransaction();
            }
        }

        /// <summary>
        /// Without an open transaction there is nothing to commit and the call does nothing.
        /// </summary>
        public void FinalizarTransacao()
        {
            if (_transacao != null)
            {
                _transacao.Commit();
                EncerrarTransacao();
            }
        }

        /// <summary>
        /// Without an open transaction the call does nothing.
        /// </summary>
        public void CancelarTransacao()
        {
            if (_transacao != null)
            {
                _transacao.Rollback();
                EncerrarTransacao();
            }
        }

        private void EncerrarTransacao()
        {
            // Clearing the field makes TransacaoAberta false and leaves later commands outside any
            // transaction.
            _transacao.Dispose();
            _transacao = null;
        }

        public decimal ObterNumeroSequencial(string nomeDaSequence)
        {
            using (var comando = NovoComando())
            {
                // The sequence name is placed into the SQL text as it is given.
                comando.CommandText = "SELECT " + nomeDaSequence + ".NEXTVAL FROM DUAL";
                return Convert.ToDecimal(comando.ExecuteScalar());
            }
        }

        public decimal ObterNumeroSequencialDeTabela<TEntidade, TPropriedade>(TEntidade entidade, Expression<Func<TEntidade, TPropriedade>> campo) where TEntidade : IEntidade
        {
            // Advances by one: a counter holding 100 returns 100 and is left at 101.
            return ObterNumeroSequencialDeTabela(entidade, 1, campo);
        }

        /// <summary>
        /// Reads the counter with the row locked, writes it back advanced and returns the value
        /// read; the entity's property takes the new value. Without an open transaction the two
        /// steps run in one of their own.
        /// </summary>
        public decimal ObterNumeroSequencialDeTabela<TEntidade, TPropriedade>(TEntidade entidade, decimal quantidade, Expression<Func<TEntidade, TPropriedade>> campo) where TEntidade : IEntidade
        {
            // campo must be a direct property access such as c => c.Proxnumtransvenda; any other
            // body fails one of these casts.
            var propriedade = (PropertyInfo)((MemberExpression)campo.Body).Member;
            var coluna = Mapeamento.Coluna(propriedade);
            // Records whether the caller had a transaction, so that only one opened here is
            // committed or rolled back here.
            var transacaoPropria = !TransacaoAberta;
            IniciarTransacao();
            try
            {
                decimal atual;
                using (var comando = NovoComando())
                {
                    // NVL turns a NULL counter into 0, and FOR UPDATE locks the row until the
                    // transaction ends, so two callers cannot both read the same value; with 100
                    // stored and quantidade 5 this returns 100, stores 105 and the caller owns 100
                    // to 104.
                    comando.CommandText = "SELECT NVL(" + coluna + ", 0) FROM " + entidade.ObterNomeTabela() + " WHERE " + Mapeamento.Rowid + " = :IDENTIFICACAODOREGISTRO FOR UPDATE";
                    comando.Parameters.Add(Mapeamento.Parametro("IDENTIFICACAODOREGISTRO", entidade.IdentificacaoDoRegistro, typeof(string)));
                    atual = Convert.ToDecimal(comando.ExecuteScalar());
                }
                using (var comando = NovoComando())
                {
                    comando.CommandText = "UPDATE " + entidade.ObterNomeTabela() + " SET " + coluna + " = :" + coluna + " WHERE " + Mapeamento.Rowid + " = :IDENTIFICACAODOREGISTRO";
                    comando.Parameters.Add(Mapeamento.Parametro(coluna, atual + quantidade, typeof(decimal)));
                    comando.Parameters.Add(Mapeamento.Parametro("IDENTIFICACAODOREGISTRO", entidade.IdentificacaoDoRegistro, typeof(string)));
                    comando.ExecuteNonQuery();
                }
                // Keeps the in-memory entity equal to what was written, so a later Persistir of it
                // does not put the old counter back.
                propriedade.SetValue(entidade, Mapeamento.Converter(atual + quantidade, propriedade.PropertyType));
                if (transacaoPropria)
                {
                    FinalizarTransacao();
                }
                // The value before the advance is the one handed out.
                return atual;
            }
            catch
            {
                // A transaction the caller opened stays open after a failure, for the caller to
                // cancel.
                if (transacaoPropria)
                {
                    CancelarTransacao();
                }
                throw;
            }
        }

        public void BloquearRegistros<T>(IEnumerable<T> registros, bool aguardarLiberacao) where T : IEntidade
        {
            // Enumerated once into a list; an empty input returns before any query, since an empty
            // IN list would not be valid SQL.
            var lista = registros.ToList();
            if (lista.Count == 0)
            {
                return;
            }
            using (var comando = NovoComando())
            {
                // The parameters are added as ToArray runs the Select; three rows give WHERE ROWID
                // IN (:r0, :r1, :r2), on the table of the first record.
                var binds = lista.Select((registro, i) =>
                {
                    comando.Parameters.Add(Mapeamento.Parametro("r" + i, registro.IdentificacaoDoRegistro, typeof(string)));
                    return ":r" + i;
                }).ToArray();
                comando.CommandText = "SELECT " + Mapeamento.Rowid + " FROM " + lista[0].ObterNomeTabela() + " WHERE " + Mapeamento.Rowid + " IN (" + string.Join(", ", binds)
                    + ") FOR UPDATE" + (aguardarLiberacao ? string.Empty : " NOWAIT");
                // The rows are only read through; the locks stay with the transaction NovoComando
                // attached until it ends.
                using (var leitor = comando.ExecuteReader())
                {
                    while (leitor.Read())
                    {
                    }
                }
            }
        }

        public DateTime DataHoraAtual()
        {
            using (var comando = NovoComando())
            {
                comando.CommandText = "SELECT SYSDATE FROM DUAL";
                // SYSDATE is the server's clock, not the local machine's, and it is kept for
                // UltimaDataHora.
                UltimaDataHora = Convert.ToDateTime(comando.ExecuteScalar());
                return UltimaDataHora;
            }
        }

        public void ExecutarScript(string script)
        {
            using (var comando = NovoComando())
            {
                // The whole script is sent as the text of one command.
                comando.CommandText = script;
                comando.ExecuteNonQuery();
            }
        }

        public List<T> ConsultaPorSQL<T>(string sql)
        {
            using (var comando = NovoComando())
            {
                comando.CommandText = sql;
                // T needs a public parameterless constructor; each result column fills the
                // property of the same name in any case.
                return Mapeamento.Ler(comando, Activator.CreateInstance<T>, p => true);
            }
        }

        /// <summary>The view's SQL, which ends in a WHERE clause, AND the filter.</summary>
        public List<T> CarregarListaVisao<T>(T visao, Expression<Func<T, bool>> filtro) where T : IVisao
        {
            using (var comando = NovoComando())
            {
                // The filter's condition is appended with AND, since the view's SQL ends in a
                // WHERE such as WHERE 1 = 1; only properties marked InfoCampoVisao are filled.
                var condicao = new TradutorDeFiltro(comando.Parameters).Traduzir(new LambdaExpression[] { filtro });
                comando.CommandText = visao.SQLConsulta() + (condicao == null ? string.Empty : " AND " + condicao);
                return Mapeamento.Ler(comando, () => (T)visao.NovaInstancia(), p => p.IsDefined(typeof(InfoCampoVisaoAttribute), true));
            }
        }

        /// <summary>
        /// Calls PACKAGE.NAME (or NAME) with every parameter property bound IN OUT, in declaration
        /// order, and writes the values back; a function's result goes into Retorno.
        /// </summary>
        public void ExecutarProcedure(Procedure procedure)
        {
            var tipo = procedure.GetType();
            // A class in a namespace ending in Procedures is called by its bare name; otherwise
            // the last namespace part is taken as the package.
            var pacote = Pacote(tipo);
            var retorno = Retorno(tipo);
            // The property names must match the argument names of the procedure, since BindByName
            // binds them by name.
            var parametros = tipo.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p != retorno && p.CanRead && p.CanWrite).ToArray();
            using (var comando = NovoComando())
            {
                comando.CommandType = CommandType.StoredProcedure;
                // A class Gravar in namespace X.PKG_VENDA gives PKG_VENDA.Gravar; in X.Procedures
                // it gives Gravar.
                comando.CommandText = (pacote == null ? string.Empty : pacote + ".") + tipo.Name;
                if (retorno != null)
                {
                    // A Retorno property turns the call into a function call whose result comes
                    // back in this parameter.
                    var resultado = Mapeamento.Parametro(retorno.Name, null, retorno.PropertyType);
                    resultado.Direction = ParameterDirection.ReturnValue;
                    comando.Parameters.Add(resultado);
                }
                foreach (var propriedade in parametros)
                {
                    var parametro = Mapeamento.Parametro(propriedade.Name, propriedade.GetValue(procedure), propriedade.PropertyType);
                    // InputOutput sends each property's value and reads whatever the procedure
                    // leaves in it.
                    parametro.Direction = ParameterDirection.InputOutput;
                    comando.Parameters.Add(parametro);
                }
                comando.ExecuteNonQuery();
                // The out values, and Retorno when present, are converted back into the
                // properties; a NULL out value becomes the property's default.
                foreach (var propriedade in parametros.Concat(new[] { retorno }).Where(p => p != null))
                {
                    propriedade.SetValue(procedure, Mapeamento.Converter(comando.Parameters[propriedade.Name].Value, propriedade.PropertyType));
                }
            }
        }

        public bool ProcedureValidaExiste(Procedure procedure)
        {
            var tipo = procedure.GetType();
            // Inside a package the check falls on its body; a standalone one is looked up as
            // FUNCTION when it has a Retorno and as PROCEDURE otherwise.
            return Pacote(tipo) != null
                ? ObjetoValidoExiste(Pacote(tipo), "PACKAGE BODY")
                : ObjetoValidoExiste(tipo.Name, Retorno(tipo) != null ? "FUNCTION" : "PROCEDURE");
        }

        public bool FuncaoValidaExiste(Procedure procedure)
        {
            var tipo = procedure.GetType();
            return Pacote(tipo) != null
                ? ObjetoValidoExiste(Pacote(tipo), "PACKAGE BODY")
                : ObjetoValidoExiste(tipo.Name, "FUNCTION");
        }

        public bool PackageValidaExiste(Procedure procedure)
        {
            // With no package, Pacote gives null, the name binds as NULL and the query finds
            // nothing, so the answer is false.
            return ObjetoValidoExiste(Pacote(procedure.GetType()), "PACKAGE");
        }

        private bool ObjetoValidoExiste(string nome, string tipoDeObjeto)
        {
            using (var comando = NovoComando())
            {
                // USER_OBJECTS lists only the connected schema's objects, and STATUS = 'VALID'
                // leaves out any that failed to compile.
                comando.CommandText = "SELECT COUNT(*) FROM USER_OBJECTS WHERE OBJECT_NAME = :nome AND OBJECT_TYPE = :tipo AND STATUS = 'VALID'";
                // Unquoted Oracle names are stored upper-case, so the class name is upper-cased
                // before the lookup.
                comando.Parameters.Add(Mapeamento.Parametro("nome", nome?.ToUpperInvariant(), typeof(string)));
                comando.Parameters.Add(Mapeamento.Parametro("tipo", tipoDeObjeto, typeof(string)));
                return Convert.ToInt32(comando.ExecuteScalar()) > 0;
            }
        }

        /// <summary>The package is the last part of the class's namespace, unless that is "Procedures".</summary>
        private static string Pacote(Type tipo)
        {
            // A type with no namespace gives null; ZalteVex.Procedures gives Procedures, which is
            // then set aside.
            var pacote = tipo.Namespace?.Split('.').Last();
            return pacote == null || pacote == "Procedures" ? null : pacote;
        }

        private static PropertyInfo Retorno(Type tipo)
        {
            return tipo.GetProperty("Retorno", BindingFlags.Public | BindingFlags.Instance);
        }

        /// <summary>
        /// Creates the table of each class that has none and adds the columns a table lacks; the
        /// observer gets a line per table and the percentage done.
        /// </summary>
        public void ValidarObjetoNoBanco(Type[] tabelas, IObservadorAtualizacao observador)
        {
            // An empty array runs no iteration, so the percentage below never divides by zero.
            for (int i = 0; i < tabelas.Length; i++)
            {
                var nome = tabelas[i].Name;
                var colunas = Mapeamento.Colunas(tabelas[i]);
                var existentes = ColunasDaTabela(nome);
                if (colunas.Length == 0)
                {
                    // A class with no column (only the ROWID) names no table to create.
                    observador.Registrar("Tabela " + nome + " sem colunas.");
                }
                else if (existentes == null)
                {
                    // For NUMPED and NOME this gives CREATE TABLE X (NUMPED NUMBER, NOME
                    // VARCHAR2(255)).
                    ExecutarScript("CREATE TABLE " + nome + " (" + string.Join(", ", colunas.Select(p => Mapeamento.Coluna(p) + " " + Mapeamento.TipoDaColuna(p.PropertyType))) + ")");
                    observador.Registrar("Tabela " + nome + " criada.");
                }
                else
                {
                    // Column names compare without regard to case, since Oracle reports them
                    // upper-case.
                    var novas = colunas.Where(p => !existentes.Contains(Mapeamento.Coluna(p), StringComparer.OrdinalIgnoreCase)).ToArray();
                    if (novas.Length > 0)
                    {
                        // Only missing columns are added; the types of existing columns are left
                        // as they are.
                        ExecutarScript("ALTER TABLE " + nome + " ADD (" + string.Join(", ", novas.Select(p => Mapeamento.Coluna(p) + " " + Mapeamento.TipoDaColuna(p.PropertyType))) + ")");
                        observador.Registrar("Tabela " + nome + ": colunas " + string.Join(", ", novas.Select(Mapeamento.Coluna)) + " adicionadas.");
                    }
                    else
                    {
                        observador.Registrar("Tabela " + nome + " atualizada.");
                    }
                }
                // Integer division: with 3 tables the observer gets 33, 66 and 100.
                observador.RegistrarPercentualAndamento((i + 1) * 100 / tabelas.Length, 100);
            }
        }

        /// <summary>The column names of a table, or null when the table does not exist.</summary>
        private string[] ColunasDaTabela(string nome)
        {
            using (var comando = NovoComando())
            {
                // The name is upper-cased to match how Oracle stores an unquoted table name.
                comando.CommandText = "SELECT COUNT(*) FROM USER_OBJECTS WHERE OBJECT_NAME = :nome AND OBJECT_TYPE = 'TABLE'";
                comando.Parameters.Add(Mapeamento.Parametro("nome", nome.ToUpperInvariant(), typeof(string)));
                if (Convert.ToInt32(comando.ExecuteScalar()) == 0)
                {
                    return null;
                }
            }
            using (var comando = NovoComando())
            {
                // WHERE 1 = 0 returns no rows, yet the reader still exposes every column name of
                // the table.
                comando.CommandText = "SELECT * FROM " + nome + " WHERE 1 = 0";
                using (var leitor = comando.ExecuteReader())
                {
                    return Enumerable.Range(0, leitor.FieldCount).Select(leitor.GetName).ToArray();
                }
            }
        }

        private OracleCommand NovoComando()
        {
            var comando = _conexao.CreateCommand();
            comando.Transaction = _transacao;
            // Binds by placeholder name, not position, which Persistir relies on when it adds the
            // ROWID parameter after the column values.
            comando.BindByName = true;
            return comando;
        }

        public void Dispose()
        {
            // An open transaction is ended without being committed before the connection is
            // released.
            if (_transacao != null)
            {
                EncerrarTransacao();
            }
            _conexao.Dispose();
        }
    }
}
