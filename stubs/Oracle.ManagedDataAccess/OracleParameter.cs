// Stand-in for Oracle's managed client: a bind parameter (":name" in the SQL). The command hands
// it on to MariaDB as "@name".
using System;
using System.Data;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleParameter : DbParameter
    {
        private OracleDbType _tipo = OracleDbType.Varchar2;
        private string _nome = string.Empty;

        public OracleParameter() { }

        public OracleParameter(string parameterName, OracleDbType oraType)
        {
            ParameterName = parameterName;
            OracleDbType = oraType;
        }

        public OracleDbType OracleDbType
        {
            get => _tipo;
            set => _tipo = value;
        }

        public override DbType DbType
        {
            get
            {
                switch (_tipo)
                {
                    case OracleDbType.Date: return DbType.DateTime;
                    case OracleDbType.Decimal: return DbType.Decimal;
                    default: return DbType.String;
                }
            }
            set
            {
                switch (value)
                {
                    case DbType.Date:
                    case DbType.DateTime: _tipo = OracleDbType.Date; break;
                    case DbType.Decimal: _tipo = OracleDbType.Decimal; break;
                    // Any DbType other than Date, DateTime and Decimal becomes Varchar2 here, so
                    // Int32 reads back as String; Oracle's parameter keeps a matching OracleDbType
                    // such as Int32.
                    default: _tipo = OracleDbType.Varchar2; break;
                }
            }
        }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public override bool IsNullable { get; set; }

        /// <summary>Oracle takes the name with or without its leading colon.</summary>
        public override string ParameterName
        {
            get => _nome;
            set => _nome = (value ?? string.Empty).TrimStart(':');
        }

        public override int Size { get; set; }

        public override string SourceColumn { get; set; } = string.Empty;

        public override bool SourceColumnNullMapping { get; set; }

        public override object Value { get; set; }

        public override void ResetDbType() => _tipo = OracleDbType.Varchar2;
    }
}
