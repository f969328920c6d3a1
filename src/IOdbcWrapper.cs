/*
 * Declares the contract for reading catalog metadata through ODBC: each lookup takes a connection
 * string and returns plain lists of names, field descriptions, type pairs or relation records,
 * narrowed by catalog, owner and table where those are passed. Two further members act on
 * connection setup, one unlocking a driver from a connection string and one attaching an
 * application name to an open connection. The internal enum names the six kinds of metadata
 * request.
 */
using Qlik.Connectors.SDK.Common.DataContracts;
using System.Collections.Generic;
using System.Data.Odbc;

namespace OdbcWrapper
{
    public interface IOdbcWrapper
    {
        IList<string> GetDatabaseNames(string connectionString, string connectionType, string driverName);
        IList<string> GetDatabaseOwners(string connectionString, string connectionType, string driverName);
        IList<string> GetTablesAndViews(string connectionString, string connectionType, string catalog, string owner, string driverName);
        IList<FieldInfo> GetColumns(string connectionString, string connectionType, string catalog, string owner, string table, string driverName);
        IList<KeyValuePair<string, string>> GetDataTypes(string connectionString, string connectionType);
        List<TableRelationsInfo> GetTableRelations(string connectionString, string catalog, string owner, string table, string driverName);
        void UnlockSimbaDriver(string connectionString);
        void AddApplicationToSnowlakeConnection(OdbcConnection connection, string applicationName);
    }

    internal enum OdbcMetadataType
    {
        DatabaseList,
        SchemaList,
        TablesAndViewsList,
        ColumnList,
        DataTypes,
        TableRelations
    }
}
