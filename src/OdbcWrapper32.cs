/*
 * Answers catalog queries (databases, schemas, tables and views, columns, data types, foreign
 * keys) and runs driver unlock steps through native ODBC calls made by Odbc32InteropWrapper. Each
 * catalog method goes through GetDatabaseInfo. That method opens its own environment and
 * connection with Connect and allocates a statement. It then runs the unlock step registered for
 * the driver name and calls one ODBC catalog function. Finally it binds the leading result columns
 * as character buffers and fetches every row, and the public method picks columns by position.
 * Release frees statement, connection and environment in a finally block, so no handle outlives a
 * call, and the unlock map is filled once in the constructor and only read afterwards.
 */
using Qlik.Connectors.SDK.Common.DataContracts;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using System.Runtime.InteropServices;

namespace OdbcWrapper
{
    /// <summary>
    /// The backend for a 32-bit process: every call goes through Odbc32InteropWrapper, whose
    /// SQLAllocHandle takes the parent handle as Int32.
    /// </summary>
    internal class OdbcWrapper32 : OdbcWrapper
    {
        /// <summary>
        /// These are the bytes reserved per bound column, terminator included, and the driver
        /// writes at most this many into each slot.
        /// </summary>
        private const int ColumnBufferLength = 1024;
        /// <summary>
        /// SQL_NTS passed as a length tells the driver that the string argument ends at its
        /// terminator, so no lengths are computed here.
        /// </summary>
        private const short Nts = SqlConstants.SQL_NTS;

        /// <summary>
        /// Maps a driver name to its unlock step, with the entries supplied by UnlockInitializer. A
        /// name missing from it makes UnlockDriver throw.
        /// </summary>
        private readonly Dictionary<string, UnlockDriverDelegate> _unlockFunctionsMap = new Dictionary<string, UnlockDriverDelegate>();

        public OdbcWrapper32()
        {
            // Registers this backend's three unlock steps in the map through UnlockInitializer.
            // The steps are instance methods, so each one calls the 32-bit interop.
            new UnlockInitializer().Initialize(_unlockFunctionsMap, UnlockDummy, UnlockSimba, UnlockProgress);
        }

        public override IList<string> GetDatabaseNames(string connectionString, string connectionType, string driverName)
        {
            // Column 0 of an SQLTables row is TABLE_CAT, which is the only column filled in the
            // catalog-list form used for DatabaseList.
            return GetDatabaseInfo(OdbcMetadataType.DatabaseList, connectionString, driverName).Select(row => row[0]).ToList();
        }

        public override IList<string> GetDatabaseOwners(string connectionString, string connectionType, string driverName)
        {
            // Column 1 of an SQLTables row is TABLE_SCHEM, which the schema-list form fills.
            return GetDatabaseInfo(OdbcMetadataType.SchemaList, connectionString, driverName).Select(row => row[1]).ToList();
        }

        public override IList<string> GetTablesAndViews(string connectionString, string connectionType, string catalog, string owner, string driverName)
        {
            // Column 2 is TABLE_NAME, and the query is limited to the table types TABLE and VIEW.
            return GetDatabaseInfo(OdbcMetadataType.TablesAndViewsList, connectionString, driverName, catalog, owner).Select(row => row[2]).ToList();
        }

        public override IList<FieldInfo> GetColumns(string connectionString, string connectionType, string catalog, string owner, string table, string driverName)
        {
            // Column 3 of an SQLColumns row is COLUMN_NAME and column 4 is the numeric DATA_TYPE
            // code, which TypeName turns into a name; for example, 4 becomes SQL_INTEGER.
            return GetDatabaseInfo(OdbcMetadataType.ColumnList, connectionString, driverName, catalog, owner, table)
                .Select(row => new FieldInfo { Name = row[3], Type = TypeName(row[4]) }).ToList();
        }

        public override IList<KeyValuePair<string, string>> GetDataTypes(string connectionString, string connectionType)
        {
            // No driver name is passed, so GetDatabaseInfo skips the unlock step. Columns 0 and 1
            // are TYPE_NAME and DATA_TYPE, for example ("int4", "4").
            return GetDatabaseInfo(OdbcMetadataType.DataTypes, connectionString, null)
                .Select(row => new KeyValuePair<string, string>(row[0], row[1])).ToList();
        }

        public override List<TableRelationsInfo> GetTableRelations(string connectionString, string catalog, string owner, string table, string driverName)
        {
            // In an SQLForeignKeys row, positions 2 and 3 are the primary-key table and column,
            // and positions 6 and 7 are the foreign-key table and column. This is why this query
            // binds eight columns.
            return GetDatabaseInfo(OdbcMetadataType.TableRelations, connectionString, driverName, catalog, owner, table)
                .Select(row => new TableRelationsInfo { PrimaryKeyTable = row[2], PrimaryKeyColumn = row[3], ForeignKeyTable = row[6], ForeignKeyColumn = row[7] })
                .ToList();
        }

        /// <summary>
        /// Opens a separate connection and asks the driver for the address of its unlock function
        /// through a connection attribute. It then calls that function with the key from Utils. A
        /// driver that lacks the attribute fails at the SQLGetConnectAttr check.
        /// </summary>
        public override void UnlockSimbaDriver(string connectionString)
        {
            IntPtr environmentHandle = IntPtr.Zero, connectionHandle = IntPtr.Zero;
            try
            {
                Connect(connectionString, ref environmentHandle, ref connectionHandle);
                IntPtr unlockFunction;
                Check(Odbc32InteropWrapper.SQLGetConnectAttr(connectionHandle, SqlConstants.SQL_ATTR_UNLOCK_FUNCTION, out unlockFunction, SqlConstants.SQL_IS_POINTER, IntPtr.Zero),
                    LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_get_SQL_Connect_Attr__);
                // Wraps the returned pointer as a managed delegate. Its result is narrowed to
                // short so Check can judge it as an ODBC return code.
                var unlock = (UnlockFunctionCallbackDelegate)Marshal.GetDelegateForFunctionPointer(unlockFunction, typeof(UnlockFunctionCallbackDelegate));
                Check((short)unlock(Utils.GetDriverUnlockKey()), LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_unlock_driver__);
            }
            finally
            {
                // No statement handle was allocated here, so IntPtr.Zero makes Release skip that
                // step.
                Release(environmentHandle, connectionHandle, IntPtr.Zero);
            }
        }

        public override void AddApplicationToSnowlakeConnection(OdbcConnection connection, string applicationName)
        {
            // Takes the native handle of the caller's OdbcConnection, so the attribute lands on
            // the connection the caller goes on using. The example program opens the connection
            // before this call.
            var handle = Utils.GetInternalProperty<SafeHandle>(connection, "ConnectionHandle");
            // A refusal only logs a warning and returns, so the connection stays in use without
            // the application name.
            if (!Succeeded(Odbc32InteropWrapper.SQLSetConnectAttr(handle.DangerousGetHandle(), SqlConstants.SQL_SF_CONN_ATTR_APPLICATION, applicationName, SqlConstants.SQL_NTS)))
            {
                Log.Warn("The driver did not take the application name " + applicationName + ".");
            }
        }

        /// <summary>
        /// Looks up the step for driverName and runs it on the statement just allocated, before any
        /// catalog call, and an unknown name throws with the unlock-failure message. A null name
        /// would make the dictionary lookup throw, which is why the data-types path skips this
        /// call.
        /// </summary>
        protected override void UnlockDriver(IntPtr stmtHandle, string driverName, string connectionString)
        {
            UnlockDriverDelegate unlock;
            if (!_unlockFunctionsMap.TryGetValue(driverName, out unlock))
            {
                throw Fail(LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_unlock_driver__);
            }
            unlock(stmtHandle, connectionString);
        }

        /// <summary>
        /// This step is for drivers that need no unlocking and leaves the statement untouched.
        /// </summary>
        private void UnlockDummy(IntPtr stmtHandle, string connectionString)
        {
        }

        /// <summary>
        /// Ignores the statement handle and unlocks through a separate connection of its own.
        /// </summary>
        private void UnlockSimba(IntPtr stmtHandle, string connectionString)
        {
            UnlockSimbaDriver(connectionString);
        }

        private void UnlockProgress(IntPtr stmtHandle, string connectionString)
        {
            // Executes a statement text from Utils.GetResource on the catalog statement handle,
            // and the 32-bit path asks for ResourceMode.Mode86.
            Check(Odbc32InteropWrapper.SQLExecDirect(stmtHandle, Utils.GetResource(ResourceMode.Mode86), SqlConstants.SQL_NTS),
                LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_unlock_driver__);
        }

        // Runs the catalog function of metadataType on a connection of its own and returns every row's
        // bound columns as text, a NULL as an empty string.
        private List<string[]> GetDatabaseInfo(OdbcMetadataType metadataType, string connectionString, string driverName,
            string catalog = "", string owner = "", string table = "")
        {
            IntPtr environmentHandle = IntPtr.Zero, connectionHandle = IntPtr.Zero, statementHandle = IntPtr.Zero;
            // Relations need eight columns, up to FKCOLUMN_NAME, while every other catalog result
            // is read from its first five.
            var columnCount = metadataType == OdbcMetadataType.TableRelations ? 8 : 5;
            // The driver writes into each column's buffer and indicator on every fetch, so both
            // stay allocated until the statement is freed.
            var values = Marshal.AllocHGlobal(columnCount * ColumnBufferLength);
            // Reserves one length/indicator slot per column, each IntPtr.Size bytes wide; for five
            // columns in a 32-bit process that is 20 bytes.
            var indicators = Marshal.AllocHGlobal(columnCount * IntPtr.Size);
            try
            {
                // Passing the handles by ref lets the finally block free whatever Connect had
                // allocated before a failure.
                Connect(connectionString, ref environmentHandle, ref connectionHandle);
                // This interop overload takes the parent handle as Int32, so the connection handle
                // is narrowed.
                Check(Odbc32InteropWrapper.SQLAllocHandle(SqlConstants.SQL_HANDLE_STMT, connectionHandle.ToInt32(), out statementHandle),
                    LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_allocate_SQL_statement_handle__);
                // GetDataTypes passes no driver name, so the data-types query runs without an
                // unlock step.
                if (metadataType != OdbcMetadataType.DataTypes)
                {
                    UnlockDriver(statementHandle, driverName, connectionString);
                }

                short returnCode;
                switch (metadataType)
                {
                    case OdbcMetadataType.DatabaseList:
                        // SQL_ALL_CATALOGS with empty schema and table names is the ODBC form that
                        // lists catalogs only.
                        returnCode = Odbc32InteropWrapper.SQLTables(statementHandle, SqlConstants.SQL_ALL_CATALOGS, Nts, "", Nts, "", Nts, "", Nts);
                        break;
                    case OdbcMetadataType.SchemaList:
                        // The schema wildcard with empty catalog and table names lists schemas
                        // only.
                        returnCode = Odbc32InteropWrapper.SQLTables(statementHandle, "", Nts, SqlConstants.SQL_ALL_SCHEMAS, Nts, "", Nts, "", Nts);
                        break;
                    case OdbcMetadataType.TablesAndViewsList:
                        returnCode = Odbc32InteropWrapper.SQLTables(statementHandle, catalog, Nts, owner, Nts, "%", Nts, "TABLE,VIEW", Nts);
                        break;
                    case OdbcMetadataType.ColumnList:
                        returnCode = Odbc32InteropWrapper.SQLColumns(statementHandle, catalog, Nts, owner, Nts, table, Nts, "%", Nts);
                        break;
                    case OdbcMetadataType.DataTypes:
                        returnCode = Odbc32InteropWrapper.SQLGetTypeInfo(statementHandle, SqlConstants.SQL_ALL_TYPES);
                        break;
                    case OdbcMetadataType.TableRelations:
                        // The primary-key arguments are null, so the driver returns the foreign
                        // keys held by the named table, one row per column pair.
                        returnCode = Odbc32InteropWrapper.SQLForeignKeys(statementHandle, null, 0, null, 0, null, 0, catalog, Nts, owner, Nts, table, Nts);
                        break;
                    default:
                        throw Fail(LocalizableResources.OdbcWrapper32_GetDatabaseInfo_Unsupported_metadata_type);
                }
                // This is checked only after the switch, so every catalog call shares one failure
                // message.
                Check(returnCode, LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_execute_SQLTables__);

                for (var column = 0; column < columnCount; column++)
                {
                    // ODBC column numbers start at 1. Column index k writes into values + k*1024
                    // and its indicator into indicators + k*IntPtr.Size, so index 3 uses bytes
                    // 3072 to 4095. BindColumnErrors gives the message for each position.
                    Check(Odbc32InteropWrapper.SQLBindCol(statementHandle, (ushort)(column + 1), SqlConstants.SQL_C_CHAR,
                            values + column * ColumnBufferLength, ColumnBufferLength, indicators + column * IntPtr.Size),
                        BindColumnErrors[column]);
                }

                var rows = new List<string[]>();
                short fetchCode;
                // The loop ends on SQL_NO_DATA, so an empty result gives an empty list, and any
                // other failing code throws through Check.
                while ((fetchCode = Odbc32InteropWrapper.SQLFetch(statementHandle)) != (short)SqlReturnCode.SqlNoData)
                {
                    Check(fetchCode, LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_execute_SQLTables__);
                    // An indicator holding SQL_NULL_DATA becomes an empty string. Otherwise the
                    // buffer is read as a null-terminated ANSI string.
                    rows.Add(Enumerable.Range(0, columnCount)
                        .Select(column => Marshal.ReadIntPtr(indicators, column * IntPtr.Size).ToInt32() == SqlConstants.SQL_NULL_DATA
                            ? ""
                            : Marshal.PtrToStringAnsi(values + column * ColumnBufferLength))
                        .ToArray());
                }
                return rows;
            }
            finally
            {
                // The statement is freed before the buffers bound to it.
                Release(environmentHandle, connectionHandle, statementHandle);
                Marshal.FreeHGlobal(values);
                Marshal.FreeHGlobal(indicators);
            }
        }

        // Allocates the environment and connection handles and connects; Release frees them.
        private static void Connect(string connectionString, ref IntPtr environmentHandle, ref IntPtr connectionHandle)
        {
            // The environment has no parent, so SQL_NULL_HANDLE is passed.
            Check(Odbc32InteropWrapper.SQLAllocHandle(SqlConstants.SQL_HANDLE_ENV, SqlConstants.SQL_NULL_HANDLE, out environmentHandle),
                LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_allocate_environment_handle__);
            // ODBC needs the version set on the environment before a connection handle can be
            // allocated from it.
            Check(Odbc32InteropWrapper.SQLSetEnvAttr(environmentHandle, SqlConstants.SQL_ATTR_ODBC_VERSION, new IntPtr(SqlConstants.SQL_OV_ODBC3), 0),
                LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_set_ODBC_version__);
            Check(Odbc32InteropWrapper.SQLAllocHandle(SqlConstants.SQL_HANDLE_DBC, environmentHandle.ToInt32(), out connectionHandle),
                LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_allocate_DBC_handle__);
            short connectionStringOutLength;
            // SQL_DRIVER_NOPROMPT shows no dialog, so a connection string that lacks anything the
            // driver needs fails here.
            Check(Odbc32InteropWrapper.SQLDriverConnect(connectionHandle, IntPtr.Zero, connectionString, Nts, null, 0, out connectionStringOutLength, SqlConstants.SQL_DRIVER_NOPROMPT),
                LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_connect_to_ODBC_data_source__);
        }

        /// <summary>
        /// Frees children before parents: first the statement, then the connection after
        /// disconnecting it, then the environment. Zero handles are skipped, so this can run after
        /// a partial Connect.
        /// </summary>
        private static void Release(IntPtr environmentHandle, IntPtr connectionHandle, IntPtr statementHandle)
        {
            if (statementHandle != IntPtr.Zero)
            {
                Odbc32InteropWrapper.SQLFreeHandle(SqlConstants.SQL_HANDLE_STMT, statementHandle);
            }
            if (connectionHandle != IntPtr.Zero)
            {
                Odbc32InteropWrapper.SQLDisconnect(connectionHandle);
                Odbc32InteropWrapper.SQLFreeHandle(SqlConstants.SQL_HANDLE_DBC, connectionHandle);
            }
            if (environmentHandle != IntPtr.Zero)
            {
                Odbc32InteropWrapper.SQLFreeHandle(SqlConstants.SQL_HANDLE_ENV, environmentHandle);
            }
        }
    }
}
