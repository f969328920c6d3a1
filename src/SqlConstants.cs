/*
 * Holds numeric codes for ODBC handles, attributes, C data types, fetch options and length
 * markers, used as arguments to native ODBC calls. Types vary per group (ushort, short, int,
 * uint), so the matching native signature decides which constant fits.
 */
namespace OdbcWrapper
{
    public static class SqlConstants
    {
        public const ushort SQL_HANDLE_ENV = 1;
        public const ushort SQL_HANDLE_DBC = 2;
        public const ushort SQL_HANDLE_STMT = 3;
        public const ushort SQL_HANDLE_DESC = 4;
        public const ushort SQL_NULL_HANDLE = 0;
        public const ushort SQL_ATTR_ODBC_VERSION = 200;
        public const ushort SQL_OV_ODBC3 = 3;
        public const ushort SQL_DRIVER_COMPLETE = 1;
        public const ushort SQL_DRIVER_NOPROMPT = 0;
        public const ushort SQL_C_CHAR = 1;
        public const ushort SQL_C_LONG = 4;
        /// <summary>
        /// Signed, because ODBC gives wide character types negative codes.
        /// </summary>
        public const short SQL_WCHAR = -8;
        public const short SQL_C_SSHORT = -15;
        public const short SQL_C_DOUBLE = 8;
        public const ushort SQL_CLOSE = 0;
        /// <summary>
        /// The "%" pattern acts as a wildcard in catalog queries, so these three select every
        /// catalog, schema or table type.
        /// </summary>
        public const string SQL_ALL_CATALOGS = "%";
        public const string SQL_ALL_SCHEMAS = "%";
        public const string SQL_ALL_TABLE_TYPES = "%";
        public const int SQL_ALL_TYPES = 0;
        public const ushort SQL_FETCH_NEXT = 1;
        public const int SQL_BIND_TYPE = 5;
        public const int SQL_ROWSET_SIZE = 9;
        public const int SQL_ATTR_ROW_STATUS_PTR = 25;
        public const int SQL_ATTR_ROWS_FETCHED_PTR = 26;
        public const int SQL_ATTR_ROW_ARRAY_SIZE = 27;
        /// <summary>
        /// Same value as SQL_BIND_TYPE above, kept under the ODBC 3 attribute name.
        /// </summary>
        public const int SQL_ATTR_ROW_BIND_TYPE = 5;
        public const uint SQL_BIND_BY_COLUMN = 0;
        public const int SQL_IS_POINTER = -4;
        public const int SQL_IS_UINTEGER = -5;
        public const int SQL_IS_INTEGER = -6;
        /// <summary>
        /// Driver-specific attribute code, outside the standard ODBC attribute range.
        /// </summary>
        public const int SQL_ATTR_UNLOCK_FUNCTION = 30001;
        public const int SQL_DRIVER_CONNECT_ATTR_BASE = 0x4000;
        public const int SQL_SF_CONN_ATTR_BASE = SQL_DRIVER_CONNECT_ATTR_BASE + 83;
        /// <summary>
        /// Derived from the driver-specific base: 0x4000 (16384) + 83 = 16467, plus 2 gives 16469.
        /// </summary>
        public const int SQL_SF_CONN_ATTR_APPLICATION = SQL_SF_CONN_ATTR_BASE + 2;
        /// <summary>
        /// Passed as a string length to say the string ends at its null terminator.
        /// </summary>
        public const int SQL_NTS = -3;
        /// <summary>
        /// Returned as a column length when the value is SQL NULL.
        /// </summary>
        public const int SQL_NULL_DATA = -1;
    }
}
