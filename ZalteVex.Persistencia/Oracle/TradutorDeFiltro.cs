/*
 * Turns filter lambdas into the text of an Oracle WHERE clause and adds each captured value to the
 * caller's parameter collection. Traduzir joins one condition per filter. Condicao walks the
 * logical nodes and hands comparisons to Comparacao and method calls to Chamada. Both of those
 * render each side through Operando. Any subtree that never reads the lambda's row is evaluated in
 * process by Avaliar and bound by Vincular, so the text is only valid with the same collection it
 * filled. Campos stands apart, listing the property names of a projection lambda.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Oracle.ManagedDataAccess.Client;

namespace ZalteVex.Persistencia.Oracle
{
    /// <summary>
    /// Writes a filter lambda as the text of a WHERE clause, with every value the caller captured
    /// bound as a parameter (:p0, :p1, ...). A column is the property name upper-cased.
    /// </summary>
    internal class TradutorDeFiltro
    {
        /// <summary>
        /// Parameter names come from this collection's Count, so a collection that already holds
        /// two parameters makes the first new one :p2.
        /// </summary>
        private readonly OracleParameterCollection _parametros;

        internal TradutorDeFiltro(OracleParameterCollection parametros)
        {
            _parametros = parametros;
        }

        /// <summary>The filters joined with AND; no filter gives null.</summary>
        internal string Traduzir(IEnumerable<LambdaExpression> filtros)
        {
            // Null filters are skipped, so a list holding only nulls also gives null.
            var partes = filtros.Where(f => f != null).Select(f => Condicao(f.Body)).ToArray();
            return partes.Length == 0 ? null : string.Join(" AND ", partes);
        }

        /// <summary>The properties a campos lambda names: x => x.A or x => new { x.A, B = x.B }.</summary>
        internal static string[] Campos(LambdaExpression campos)
        {
            var corpo = SemConversao(campos.Body);
            // new { x.A, B = x.B } is a NewExpression whose arguments are the members, and new T {
            // B = x.B } is a MemberInitExpression with assignment bindings. Any other body counts
            // as a single member.
            var membros = corpo is NewExpression novo ? novo.Arguments.AsEnumerable()
                : corpo is MemberInitExpression inicio ? inicio.Bindings.OfType<MemberAssignment>().Select(b => b.Expression)
                : new[] { corpo };
            // Each member must be a property access after conversions are stripped, or the cast
            // throws InvalidCastException.
            return membros.Select(m => ((MemberExpression)SemConversao(m)).Member.Name).ToArray();
        }

        private string Condicao(Expression expressao)
        {
            expressao = SemConversao(expressao);
            if (!ProcuraDeParametro.UsaParametro(expressao))
            {
                // A captured flag such as `somenteAtivos` becomes a constant truth test that binds
                // nothing.
                return (bool)Avaliar(expressao) ? "1 = 1" : "1 = 0";
            }
            switch (expressao.NodeType)
            {
                case ExpressionType.AndAlso:
                case ExpressionType.OrElse:
                    var binaria = (BinaryExpression)expressao;
                    // The parentheses keep OR inside AND from losing its grouping in SQL.
                    return "(" + Condicao(binaria.Left) + (expressao.NodeType == ExpressionType.AndAlso ? " AND " : " OR ") + Condicao(binaria.Right) + ")";
                case ExpressionType.Not:
                    return "NOT (" + Condicao(((UnaryExpression)expressao).Operand) + ")";
                case ExpressionType.Equal:
                case ExpressionType.NotEqual:
                case ExpressionType.LessThan:
                case ExpressionType.LessThanOrEqual:
                case ExpressionType.GreaterThan:
                case ExpressionType.GreaterThanOrEqual:
                    var comparacao = (BinaryExpression)expressao;
                    return Comparacao(expressao.NodeType, comparacao.Left, comparacao.Right);
                case ExpressionType.Call:
                    return Chamada((MethodCallExpression)expressao);
            }
            // A bare boolean member such as x => x.Ativo reaches here and throws.
            throw new NotSupportedException("Filtro não suportado: " + expressao);
        }

        private string Comparacao(ExpressionType tipo, Expression esquerda, Expression direita)
        {
            // The swap runs only when the left side holds no row, so the column lands on the left:
            // 5 < x.N becomes N > :p0.
            if (!ProcuraDeParametro.UsaParametro(esquerda))
            {
                // value op column is written column op' value
                var trocada = esquerda;
                esquerda = direita;
                direita = trocada;
                tipo = tipo == ExpressionType.LessThan ? ExpressionType.GreaterThan
                    : tipo == ExpressionType.GreaterThan ? ExpressionType.LessThan
                    : tipo == ExpressionType.LessThanOrEqual ? ExpressionType.GreaterThanOrEqual
                    : tipo == ExpressionType.GreaterThanOrEqual ? ExpressionType.LessThanOrEqual
                    : tipo;
            }
            // A comparison with null is a null test, as in C#.
            if ((tipo == ExpressionType.Equal || tipo == ExpressionType.NotEqual) && !ProcuraDeParametro.UsaParametro(direita) && Avaliar(direita) == null)
            {
                // x.Nome == null gives NOME IS NULL and binds no parameter, because "= NULL" is
                // never true in SQL.
                return Operando(esquerda) + (tipo == ExpressionType.Equal ? " IS NULL" : " IS NOT NULL");
            }
            string operador;
            switch (tipo)
            {
                case ExpressionType.Equal: operador = " = "; break;
                case ExpressionType.NotEqual: operador = " <> "; break;
                case ExpressionType.LessThan: operador = " < "; break;
                case ExpressionType.LessThanOrEqual: operador = " <= "; break;
                case ExpressionType.GreaterThan: operador = " > "; break;
                // Only GreaterThanOrEqual falls through here, since callers pass only the six
                // comparison kinds.
                default: operador = " >= "; break;
            }
            return Operando(esquerda) + operador + Operando(direita);
        }

        private string Chamada(MethodCallExpression chamada)
        {
            if (chamada.Method.Name == "Equals")
            {
                // Instance a.Equals(b) keeps its receiver as the left side, while static Equals(a,
                // b) uses both arguments.
                return chamada.Object != null
                    ? Comparacao(ExpressionType.Equal, chamada.Object, chamada.Arguments[0])
                    : Comparacao(ExpressionType.Equal, chamada.Arguments[0], chamada.Arguments[1]);
            }
            if (chamada.Method.Name == "Contains")
            {
                // column.Contains(text) -> LIKE '%text%'
                if (chamada.Object != null && chamada.Object.Type == typeof(string))
                {
                    // The text goes into the bound value, so a % or _ inside it still acts as a
                    // wildcard, and a null argument binds "%%".
                    return Operando(chamada.Object) + " LIKE " + Vincular("%" + Avaliar(chamada.Arguments[0]) + "%");
                }
                // list.Contains(column) -> IN (...)
                var lista = chamada.Object ?? chamada.Arguments[0];
                // Instance list.Contains(x) and the static Enumerable.Contains(list, x) keep the
                // list and the item in different slots.
                var item = chamada.Object != null ? chamada.Arguments[0] : chamada.Arguments[1];
                // A null list counts as empty, and each element gets its own parameter.
                var valores = ((IEnumerable)Avaliar(lista) ?? new object[0]).Cast<object>().Select(Vincular).ToArray();
                // An empty list yields a false test instead of an empty IN list.
                return valores.Length == 0 ? "1 = 0" : Operando(item) + " IN (" + string.Join(", ", valores) + ")";
            }
            throw new NotSupportedException("Filtro não suportado: " + chamada);
        }

        /// <summary>One side of a comparison: a column (possibly within NVL / UPPER / TRUNC) or a bound value.</summary>
        private string Operando(Expression expressao)
        {
            expressao = SemConversao(expressao);
            if (!ProcuraDeParametro.UsaParametro(expressao))
            {
                return Vincular(Avaliar(expressao));
            }
            if (expressao is MemberExpression membro)
            {
                if (membro.Expression is ParameterExpression)
                {
                    // A direct property of the row, such as x.Nome, becomes the column NOME.
                    return membro.Member.Name.ToUpperInvariant();
                }
                if (membro.Member.Name == "Value" && Nullable.GetUnderlyingType(membro.Expression.Type) != null)
                {
                    // x.Data.Value maps to the same column as x.Data.
                    return Operando(membro.Expression);
                }
                if (membro.Member.Name == "Date" && (Nullable.GetUnderlyingType(membro.Expression.Type) ?? membro.Expression.Type) == typeof(DateTime))
                {
                    // x.Data.Date drops the time with TRUNC(DATA).
                    return "TRUNC(" + Operando(membro.Expression) + ")";
                }
            }
            if (expressao.NodeType == ExpressionType.Coalesce)
            {
                var coalescencia = (BinaryExpression)expressao;
                return "NVL(" + Operando(coalescencia.Left) + ", " + Operando(coalescencia.Right) + ")";
            }
            if (expressao is MethodCallExpression chamada)
            {
                switch (chamada.Method.Name)
                {
                    case "GetValueOrDefault":
                        // Without an argument, the default of the result type is bound, for
                        // example 0 for int: NVL(QTD, :p0).
                        var padrao = chamada.Arguments.Count > 0 ? Operando(chamada.Arguments[0]) : Vincular(Activator.CreateInstance(chamada.Type));
                        return "NVL(" + Operando(chamada.Object) + ", " + padrao + ")";
                    case "ToUpper":
                        return "UPPER(" + Operando(chamada.Object) + ")";
                }
            }
            throw new NotSupportedException("Filtro não suportado: " + expressao);
        }

        private string Vincular(object valor)
        {
            var nome = "p" + _parametros.Count;
            // A null value has no type of its own, so it is bound as a string.
            _parametros.Add(Mapeamento.Parametro(nome, valor, valor?.GetType() ?? typeof(string)));
            return ":" + nome;
        }

        private static object Avaliar(Expression expressao)
        {
            // Any tree that is not a constant is compiled and invoked, so captured getters run at
            // translation time.
            return expressao is ConstantExpression constante
                ? constante.Value
                : Expression.Lambda(expressao).Compile().DynamicInvoke();
        }

        private static Expression SemConversao(Expression expressao)
        {
            // Strips lifts such as (int?)x.N, so the column, not the conversion, is what gets
            // rendered.
            while (expressao.NodeType == ExpressionType.Convert || expressao.NodeType == ExpressionType.ConvertChecked)
            {
                expressao = ((UnaryExpression)expressao).Operand;
            }
            return expressao;
        }
    }
}
