using ZalteVex.Entidades;

namespace ZalteVex.Persistencia
{
    public static class ExtensaoEntidade
    {
        /// <summary>
        /// The table of an entity is its class name.
        /// </summary>
        public static string ObterNomeTabela(this IEntidade entidade)
        {
            return entidade.GetType().Name;
        }
    }
}
