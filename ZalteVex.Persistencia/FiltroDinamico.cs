using System;
using System.Linq.Expressions;

namespace ZalteVex.Persistencia
{
    /// <summary>
    /// One filter of CarregarLista(filtros: ...); the filters of a list are joined with AND.
    /// </summary>
    public class FiltroDinamico
    {
        public LambdaExpression Expressao { get; private set; }

        public static FiltroDinamico Novo<T>(Expression<Func<T, bool>> expressao)
        {
            return new FiltroDinamico { Expressao = expressao };
        }
    }
}
