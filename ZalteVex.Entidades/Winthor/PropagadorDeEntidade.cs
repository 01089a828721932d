using System;

namespace ZalteVex.Entidades.Winthor
{
    /// <summary>
    /// Lists the entity classes (tables) of this namespace, found by reflection.
    /// </summary>
    public static class PropagadorDeEntidade
    {
        public static Type[] ObterEntidades()
        {
            return ListaDeEntidades.DoNamespace(typeof(PropagadorDeEntidade).Namespace);
        }
    }
}
