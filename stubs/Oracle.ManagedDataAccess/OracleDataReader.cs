// Stand-in for Oracle's managed client: the rows of a query, read from MariaDB. Integer and
// floating columns (MariaDB's forms of NUMBER, NUMBER(p) and bare NUMBER) come back as decimal, as
// Oracle's NUMBER does.
using System;
using System.Collections;
using System.Data.Common;
using MySqlConnector;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleDataReader : DbDataReader
    {
        private readonly MySqlCommand _comando;
        private readonly MySqlDataReader _leitor;

        internal OracleDataReader(MySqlCommand comando, MySqlDataReader leitor)
        {
            _comando = comando;
            _leitor = leitor;
        }

        public override object this[int ordinal] => GetValue(ordinal);

        public override object this[string name] => GetValue(GetOrdinal(name));

        public override int Depth => _leitor.Depth;

        public override int FieldCount => _leitor.FieldCount;

        public override bool HasRows => _leitor.HasRows;

        public override bool IsClosed => _leitor.IsClosed;

        public override int RecordsAffected => _leitor.RecordsAffected;

        public override bool Read()
        {
            try
            {
                return _leitor.Read();
            }
            catch (MySqlException ex)
            {
                throw OracleException.DoMariaDB(ex);
            }
        }

        /// <summary>
        /// Unlike Read, errors here reach the caller as MySqlException rather than OracleException,
        /// which Oracle's reader throws.
        /// </summary>
        public override bool NextResult() => _leitor.NextResult();

        public override void Close()
        {
            _leitor.Close();
            // This also disposes the MariaDB command passed in at construction; Oracle's reader
            // leaves its command alone on Close.
            _comando?.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }

        private bool EhNumero(int ordinal)
        {
            Type tipo = _leitor.GetFieldType(ordinal);
            return tipo == typeof(sbyte) || tipo == typeof(byte) || tipo == typeof(short) || tipo == typeof(ushort)
                || tipo == typeof(int) || tipo == typeof(uint) || tipo == typeof(long) || tipo == typeof(ulong)
                || tipo == typeof(float) || tipo == typeof(double);
        }

        public override Type GetFieldType(int ordinal) => EhNumero(ordinal) ? typeof(decimal) : _leitor.GetFieldType(ordinal);

        public override object GetValue(int ordinal)
        {
            object valor = _leitor.GetValue(ordinal);
            return valor != DBNull.Value && EhNumero(ordinal) ? Convert.ToDecimal(valor) : valor;
        }

        public override int GetValues(object[] values)
        {
            int quantidade = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < quantidade; i++)
                values[i] = GetValue(i);
            return quantidade;
        }

        public override string GetDataTypeName(int ordinal) => _leitor.GetDataTypeName(ordinal);

        public override string GetName(int ordinal) => _leitor.GetName(ordinal);

        public override int GetOrdinal(string name) => _leitor.GetOrdinal(name);

        public override bool IsDBNull(int ordinal) => _leitor.IsDBNull(ordinal);

        public override bool GetBoolean(int ordinal) => _leitor.GetBoolean(ordinal);

        public override byte GetByte(int ordinal) => _leitor.GetByte(ordinal);

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
            => _leitor.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);

        public override char GetChar(int ordinal) => _leitor.GetChar(ordinal);

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
            => _leitor.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);

        public override DateTime GetDateTime(int ordinal) => _leitor.GetDateTime(ordinal);

        public override decimal GetDecimal(int ordinal) => _leitor.GetDecimal(ordinal);

        public override double GetDouble(int ordinal) => _leitor.GetDouble(ordinal);

        public override float GetFloat(int ordinal) => _leitor.GetFloat(ordinal);

        public override Guid GetGuid(int ordinal) => _leitor.GetGuid(ordinal);

        public override short GetInt16(int ordinal) => _leitor.GetInt16(ordinal);

        public override int GetInt32(int ordinal) => _leitor.GetInt32(ordinal);

        public override long GetInt64(int ordinal) => _leitor.GetInt64(ordinal);

        public override string GetString(int ordinal) => _leitor.GetString(ordinal);

        public override IEnumerator GetEnumerator() => new DbEnumerator(this);
    }
}
