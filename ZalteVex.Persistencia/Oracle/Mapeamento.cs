/*
 * Translates between entity classes and Oracle rows by reflection, for the SQL that
 * PersistenciaOracle builds. Colunas picks which properties are columns, and TipoDaColuna both
 * gives each column's DDL type and, by returning null, leaves the other properties out. Parametro
 * carries values into commands, and Converter and Ler carry them back out of readers. A load given
 * campos records its column names against each loaded object in a weak table, and
 * ColunasCarregadas reads them back so that a later update writes only those columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Oracle.ManagedDataAccess.Client;
using ZalteVex.Entidades;

namespace ZalteVex.Persistencia.Oracle
{
    /// <summary>
    /// Entity classes against tables: table = class name, column = property name upper-cased;
    /// decimal (and the other numbers) NUMBER, string VARCHAR2, DateTime DATE. The ROWID goes into
    /// IEntidade.IdentificacaoDoRegistro.
    /// </summary>
    internal static class Mapeamento
    {
        /// <summary>
        /// Oracle's pseudo-column with each row's address; Carregar selects it first in every
        /// entity load, and Persistir, the counters and the locks use it as the key of the row.
        /// </summary>
        internal const string Rowid = "ROWID";

        // The columns a row was loaded with, when CarregarLista was given campos: Persistir
        // (Alterar) writes back only those.
        private static readonly ConditionalWeakTable<object, string[]> _camposCarregados = new ConditionalWeakTable<object, string[]>();

        /// <summary>
        /// Unquoted Oracle identifiers are upper-case, so a property Numped becomes NUMPED both in
        /// the SQL text and as the name of its bound parameter.
        /// </summary>
        internal static string Coluna(PropertyInfo propriedade)
        {
            return propriedade.Name.ToUpperInvariant();
        }

        /// <summary>The properties of an entity class that are columns of its table.</summary>
        internal static PropertyInfo[] Colunas(Type tipo)
        {
            // IdentificacaoDoRegistro holds the ROWID and is never a column; a property whose type
            // TipoDaColuna does not map, such as bool, is left out and so is neither selected,
            // inserted nor updated.
            return tipo.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0
                            && p.Name != nameof(IEntidade.IdentificacaoDoRegistro) && TipoDaColuna(p.PropertyType) != null)
                .ToArray();
        }

        /// <summary>The columns Persistir(Alterar) writes for this row.</summary>
        internal static PropertyInfo[] ColunasCarregadas(object entidade)
        {
            // Without a recorded set every column is written back; with campos { "Numped" } only
            // NUMPED is, and a name in campos that is not a column is ignored.
            var colunas = Colunas(entidade.GetType());
            return _camposCarregados.TryGetValue(entidade, out string[] campos)
                ? colunas.Where(p => campos.Contains(p.Name)).ToArray()
                : colunas;
        }

        internal static void RegistrarCamposCarregados(object entidade, string[] campos)
        {
            // ConditionalWeakTable keys by object reference and drops the entry once the object is
            // collected; Add throws when the same object is registered twice, and Carregar only
            // registers objects it has just created.
            _camposCarregados.Add(entidade, campos);
        }

        internal static string TipoDaColuna(Type tipo)
        {
            // A nullable type maps like its base, so decimal? and decimal both give NUMBER; an
            // enum takes the type code of its underlying integer.
            switch (Type.GetTypeCode(Nullable.GetUnderlyingType(tipo) ?? tipo))
            {
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                    return "NUMBER";
                case TypeCode.String:
                    return "VARCHAR2(255)";
                case TypeCode.DateTime:
                    return "DATE";
                default:
                    // Null is what makes Colunas skip a property.
                    return null;
            }
        }

        internal static OracleParameter Parametro(string nome, object valor, Type tipo)
        {
            OracleDbType tipoOracle;
            // Every type that is not a date or a string is sent as Decimal, to suit the NUMBER
            // columns; a null value becomes DBNull.Value, so a null property writes NULL.
            switch (Type.GetTypeCode(Nullable.GetUnderlyingType(tipo) ?? tipo))
            {
                case TypeCode.DateTime: tipoOracle = OracleDbType.Date; break;
                case TypeCode.String: tipoOracle = OracleDbType.Varchar2; break;
                default: tipoOracle = OracleDbType.Decimal; break;
            }
            return new OracleParameter(nome, tipoOracle) { Value = valor ?? DBNull.Value };
        }

        /// <summary>A value read from the database as the property's type.</summary>
        internal static object Converter(object valor, Type tipo)
        {
            var tipoBase = Nullable.GetUnderlyingType(tipo) ?? tipo;
            if (valor == null || valor is DBNull)
            {
                // A NULL column gives the default of a plain value type (0 for decimal) and null
                // for decimal? or string.
                return tipo.IsValueType && tipoBase == tipo ? Activator.CreateInstance(tipo) : null;
            }
            // A value already of the base type passes unchanged; others convert with the invariant
            // culture, so an Oracle decimal 5 read into an int property gives 5.
            return tipoBase.IsInstanceOfType(valor) ? valor : Convert.ChangeType(valor, tipoBase, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// One object per row, each column into the property of the same name (any case) that
        /// aceitar admits, ROWID into IdentificacaoDoRegistro.
        /// </summary>
        internal static List<T> Ler<T>(DbCommand comando, Func<T> criar, Func<PropertyInfo, bool> aceitar)
        {
            var lista = new List<T>();
            using (var leitor = comando.ExecuteReader())
            {
                // The column-to-property match is worked out once from the reader's columns and
                // reused for every row; a null slot marks a column with no writable, accepted
                // property, and its value is skipped.
                var propriedades = new PropertyInfo[leitor.FieldCount];
                var colunaRowid = -1;
                for (int i = 0; i < leitor.FieldCount; i++)
                {
                    var nome = leitor.GetName(i);
                    // ROWID goes into IdentificacaoDoRegistro only when T is an entity; for any
                    // other T it is matched like an ordinary column.
                    if (typeof(IEntidade).IsAssignableFrom(typeof(T)) && string.Equals(nome, Rowid, StringComparison.OrdinalIgnoreCase))
                    {
                        colunaRowid = i;
                        continue;
                    }
                    var propriedade = typeof(T).GetProperty(nome, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    propriedades[i] = propriedade != null && propriedade.CanWrite && aceitar(propriedade) ? propriedade : null;
                }
                while (leitor.Read())
                {
                    var item = criar();
                    for (int i = 0; i < propriedades.Length; i++)
                    {
                        if (i == colunaRowid)
                        {
                            ((IEntidade)item).IdentificacaoDoRegistro = Convert.ToString(leitor.GetValue(i), CultureInfo.InvariantCulture);
                        }
                        else if (propriedades[i] != null)
                        {
                            // Each value passes through Converter, so a NULL lands as the
                            // property's default instead of failing the SetValue.
                            propriedades[i].SetValue(item, Converter(leitor.GetValue(i), propriedades[i].PropertyType));
                        }
                    }
                    lista.Add(item);
                }
            }
            return lista;
        }
    }
}
