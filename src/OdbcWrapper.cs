using Microsoft.Win32;
using Qlik.Connectors.SDK.Common;
using Qlik.Connectors.SDK.Common.DataContracts;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Runtime.Versioning;
using OdbcWrapper;
using System.Data.Common;
using log4net;

namespace OdbcWrapper
{
    /// <summary>
    /// Base class for the two native backends; callers obtain one through Create rather than
    /// choosing a subclass.
    /// </summary>
    public abstract class OdbcWrapper : IOdbcWrapper
    {
        // Returns a list with the names of the databases on the system
        public abstract IList<string> GetDatabaseNames(
            string connectionString,
            string connectionType,
            string driverName);

        // Returns a list with the names of the database owners on the system    
        public abstract IList<string> GetDatabaseOwners(
            string connectionString,
            string connectionType,
            string driverName);


        // Returns a list with the names of the tables and views on the system
        public abstract IList<string> GetTablesAndViews(
            string connectionString,
            string connectionType,
            string catalog,
            string owner,
            string driverName);


        // Given a table or view it returns a list with the metadata about each column. 	
        public abstract IList<FieldInfo> GetColumns(
            string connectionString,
            string connectionType,
            string catalog,
            string owner,
            string table,
            string driverName);

        /// <summary>
        /// Each pair holds a data type's name and its related value as reported by the source.
        /// </summary>
        public abstract IList<KeyValuePair<string, string>> GetDataTypes(
            string connectionString,
            string connectionType);

        public abstract List<TableRelationsInfo> GetTableRelations(string connectionString, string catalog, string owner,string table, string driverName);

        /// <summary>
        /// UnlockSimbaDriver works from a connection string alone; UnlockDriver below runs on a
        /// statement handle that is already open.
        /// </summary>
        public abstract void UnlockSimbaDriver(string connectionString);
        public abstract void AddApplicationToSnowlakeConnection(OdbcConnection connection, string applicationName);
        /// <summary>
        /// Picks the routine for driverName; the routines are those registered by
        /// UnlockInitializer.
        /// </summary>
        protected abstract void UnlockDriver(IntPtr stmtHandle, string driverName, string connectionString);

        internal static readonly ILog Log = LogManager.GetLogger(typeof(OdbcWrapper));

        // The message of a failed bind, by column number less one, in the current culture.
        internal static string[] BindColumnErrors => new[]
        {
            LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_bind_SQL_column__1___,
            LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_bind_SQL_column__2___,
            LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_bind_SQL_column__3___,
            LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_bind_SQL_column__4___,
            LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_bind_SQL_column__5___,
            LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_bind_SQL_column__6___,
            LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_bind_SQL_column__7___,
            LocalizableResources.OdbcWrapper32_GetDatabaseInfo_ODBC_Wrapper__Unable_to_bind_SQL_column__8___
        };

        internal static bool Succeeded(short returnCode)
        {
            return returnCode == (short)SqlReturnCode.SqlSuccess || returnCode == (short)SqlReturnCode.SqlSuccessWithInfo;
        }

        // Throws message, logged first, when a step did not succeed.
        internal static void Check(short returnCode, string message)
        {
            if (!Succeeded(returnCode))
            {
                throw Fail(message);
            }
        }

        internal static Exception Fail(string message)
        {
            Log.Error(message);
            return new Exception(message);
        }

        // The name of the SqlDataTypes value of an ODBC type code; SQL_UNKNOWN_TYPE for a code the enum does not hold.
        internal static string TypeName(string typeCode)
        {
            var code = int.Parse(typeCode);
            return (Enum.IsDefined(typeof(SqlDataTypes), code) ? (SqlDataTypes)code : SqlDataTypes.SQL_UNKNOWN_TYPE).ToString();
        }

        /// <summary>
        /// The default Automatic mode matches the backend to the current process. Forcing the other
        /// bitness loads a driver manager that the process cannot use.
        /// </summary>
        public static IOdbcWrapper Create(OdbcWrapperCreateMode createMode = OdbcWrapperCreateMode.Automatic)
        {
            switch (createMode)
            {
                case OdbcWrapperCreateMode.Automatic:
                {
                    // IntPtr.Size is the process bitness, not the OS bitness: 4 for a 32-bit
                    // process even on 64-bit Windows, 8 for a 64-bit process.
                    switch (IntPtr.Size)
                    {
                        case 4:
                            return new OdbcWrapper32();
                        case 8:
                            return new OdbcWrapper64();
                        // This is reached only when the pointer size is neither 4 nor 8.
                        default:
                            throw new SystemException(LocalizableResources.OdbcWrapper_Create_Unsupported_system_architecture);
                    }
                }
                case OdbcWrapperCreateMode.Odbc32:
                    return new OdbcWrapper32();
                case OdbcWrapperCreateMode.Odbc64:
                    return new OdbcWrapper64();
                // Triggered by an enum value cast from an integer that names no defined mode.
                default:
                    throw new ArgumentException(LocalizableResources.OdbcWrapper_Create_Unsupported_create_mode);
            }
        }
    }
}
