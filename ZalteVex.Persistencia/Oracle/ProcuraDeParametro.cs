using System.Linq.Expressions;

namespace ZalteVex.Persistencia.Oracle
{
    /// <summary>
    /// Tells whether an expression reads the filter's row (a lambda parameter); anything else is
    /// a value the caller captured, evaluated once and bound.
    /// </summary>
    internal class ProcuraDeParametro : ExpressionVisitor
    {
        private bool _encontrado;

        internal static bool UsaParametro(Expression expressao)
        {
            var procura = new ProcuraDeParametro();
            procura.Visit(expressao);
            return procura._encontrado;
        }

        protected override Expression VisitParameter(ParameterExpression node)
        {
            _encontrado = true;
            return node;
        }
    }
}
