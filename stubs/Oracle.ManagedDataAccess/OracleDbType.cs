// Stand-in for Oracle's managed client (no Oracle client for net48 here): the Oracle column types
// a parameter can be given; the stand-in passes each on to MariaDB as the matching DbType.
namespace Oracle.ManagedDataAccess.Client
{
    public enum OracleDbType
    {
        Date,
        Decimal,
        Varchar2
    }
}
