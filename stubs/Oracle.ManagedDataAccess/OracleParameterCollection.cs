// Stand-in for Oracle's managed client: the parameters of a command, in bind order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleParameterCollection : DbParameterCollection
    {
        private readonly List<OracleParameter> _itens = new List<OracleParameter>();

        internal OracleParameterCollection() { }

        /// <summary>
        /// This stub has only this Add and Add(object); Oracle's collection also has overloads such
        /// as Add(string, OracleDbType) and Add(string, object) that build the parameter for the
        /// caller.
        /// </summary>
        public OracleParameter Add(OracleParameter param)
        {
            _itens.Add(param);
            return param;
        }

        public override int Count => _itens.Count;

        public override object SyncRoot => ((ICollection)_itens).SyncRoot;

        public override int Add(object value)
        {
            _itens.Add((OracleParameter)value);
            return _itens.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object valor in values)
                Add(valor);
        }

        public override void Clear() => _itens.Clear();

        public override bool Contains(object value) => _itens.Contains(value as OracleParameter);

        public override bool Contains(string value) => IndexOf(value) >= 0;

        public override void CopyTo(Array array, int index) => ((ICollection)_itens).CopyTo(array, index);

        public override IEnumerator GetEnumerator() => _itens.GetEnumerator();

        public override int IndexOf(object value) => _itens.IndexOf(value as OracleParameter);

        public override int IndexOf(string parameterName)
        {
            string nome = (parameterName ?? string.Empty).TrimStart(':');
            return _itens.FindIndex(p => string.Equals(p.ParameterName, nome, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value) => _itens.Insert(index, (OracleParameter)value);

        public override void Remove(object value) => _itens.Remove(value as OracleParameter);

        public override void RemoveAt(int index) => _itens.RemoveAt(index);

        public override void RemoveAt(string parameterName) => _itens.RemoveAt(IndiceObrigatorio(parameterName));

        protected override DbParameter GetParameter(int index) => _itens[index];

        protected override DbParameter GetParameter(string parameterName) => _itens[IndiceObrigatorio(parameterName)];

        protected override void SetParameter(int index, DbParameter value) => _itens[index] = (OracleParameter)value;

        protected override void SetParameter(string parameterName, DbParameter value) => _itens[IndiceObrigatorio(parameterName)] = (OracleParameter)value;

        private int IndiceObrigatorio(string parameterName)
        {
            int indice = IndexOf(parameterName);
            if (indice < 0)
                throw new IndexOutOfRangeException(parameterName);
            return indice;
        }
    }
}
