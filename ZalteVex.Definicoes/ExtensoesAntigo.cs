using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace ZalteVex.Definicoes
{
    /// <summary>
    /// Classe que possuia varias funções de extensão que foram migradas para o projeto de utilidades, para esse projeto não quebrar foram feitas estas devidas adaptações a seguir
    /// </summary>
    public static class ExtensoesAntigo
    {
        /// <summary>
        /// Maps each item in order; a null list throws.
        /// </summary>
        public static List<TResultado> Selecionar<T, TResultado>(List<T> lista, MetodoSelecao<T, TResultado> metodo)
        {
            var resultado = new List<TResultado>();
            foreach (var item in lista)
            {
                resultado.Add(metodo(item));
            }
            return resultado;
        }

        /// <summary>
        /// Retorna um array contendo os itens de acordo com as condições do método passado.
        /// </summary>
        /// <typeparam name="T">Tipo de objeto</typeparam>
        /// <param name="lista">Lista que será percorrida </param>
        /// <param name="metodo">Método criado contendo as condições para retorno dos objetos do array</param>
        /// <returns>Array contendo os objetos de acordo com as condições do método</returns>
        public static T[] RetornaArrayOnde<T>(T[] lista, MetodoBoolean<T> metodo)
        {
            var resultado = new List<T>();
            foreach (var item in lista)
            {
                if (metodo(item))
                {
                    resultado.Add(item);
                }
            }
            return resultado.ToArray();
        }

        public static List<T> RetornaListaOnde<T>(T[] lista, MetodoBoolean<T> metodo)
        {
            var resultado = new List<T>();
            foreach (var item in lista)
            {
                if (metodo.Invoke(item))
                {
                    resultado.Add(item);
                }
            }
            return resultado;
        }

        public static Boolean ContemValor<T>(T[] valores, T valor)
        {
            foreach (var item in valores)
            {
                // Calls Equals on the item, so a null item in the array throws
                // NullReferenceException.
                if (item.Equals(valor))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
