/*
 * Maps ODBC SQL type codes to names; 9 is the general datetime code, 91 to 93 the specific date,
 * time and timestamp codes.
 */
namespace OdbcWrapper
{
    public enum SqlDataTypes
    {
        SQL_UNKNOWN_TYPE = 0,
        SQL_CHAR = 1,
        SQL_NUMERIC = 2,
        SQL_DECIMAL = 3,
        SQL_INTEGER = 4,
        SQL_SMALLINT = 5,
        SQL_FLOAT = 6,
        SQL_REAL = 7,
        SQL_DOUBLE = 8,
        SQL_DATETIME = 9,
        SQL_VARCHAR = 12,
        SQL_TYPE_DATE = 91,
        SQL_TYPE_TIME = 92,
        SQL_TYPE_TIMESTAMP = 93,
    }
}
