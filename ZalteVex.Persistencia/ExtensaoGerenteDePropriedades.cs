using System;
using System.Linq;

namespace ZalteVex.Persistencia
{
    public static class ExtensaoGerenteDePropriedades
    {
        /// <summary>
        /// Copies into destino every property of origem that destino has with the same name and
        /// the same type, nullable or not (a null is not copied into a non-nullable property).
        /// </summary>
        public static void BuscarSimilaridade(this object destino, object origem)
        {
            foreach (var propriedadeOrigem in origem.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                var propriedadeDestino = destino.GetType().GetProperty(propriedadeOrigem.Name);
                if (propriedadeDestino == null || !propriedadeDestino.CanWrite || TipoBase(propriedadeDestino.PropertyType) != TipoBase(propriedadeOrigem.PropertyType))
                {
                    continue;
                }
                var valor = propriedadeOrigem.GetValue(origem);
                if (valor != null || !propriedadeDestino.PropertyType.IsValueType || Nullable.GetUnderlyingType(propriedadeDestino.PropertyType) != null)
                {
                    propriedadeDestino.SetValue(destino, valor);
                }
            }
        }

        private static Type TipoBase(Type tipo)
        {
            return Nullable.GetUnderlyingType(tipo) ?? tipo;
        }
    }
}
