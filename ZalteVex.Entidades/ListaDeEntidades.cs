using System;
using System.Linq;

namespace ZalteVex.Entidades
{
    /// <summary>
    /// The entity classes of this assembly that live in one namespace.
    /// </summary>
    internal static class ListaDeEntidades
    {
        internal static Type[] DoNamespace(string nomeDoNamespace)
        {
            return typeof(IEntidade).Assembly.GetTypes()
                .Where(tipo => tipo.Namespace == nomeDoNamespace && tipo.IsClass && !tipo.IsAbstract && typeof(IEntidade).IsAssignableFrom(tipo))
                .OrderBy(tipo => tipo.Name)
                .ToArray();
        }
    }
}
