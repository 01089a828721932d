/*
 * Stores a filial code and an endereco, and other AppDomains reach it through a proxy rather than
 * a copy.
 */
using System;

namespace ZalteVex.ServidorCarga.Definicoes
{
    public class ServidorDeLoja : MarshalByRefObject
    {
        internal ServidorDeLoja(string codigoFilial, string endereco)
        {
            this.CodigoFilial = codigoFilial;
            this.Endereco = endereco;
        }

        /// <summary>
        /// These properties are set only in the constructor and never change afterward.
        /// </summary>
        public string CodigoFilial { get; private set; }

        public string Endereco { get; private set; }
    }
}
