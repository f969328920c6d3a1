using System;
using System.Runtime.InteropServices;
using System.Text;

namespace OdbcWrapper
{
    /// <summary>
    /// Raw P/Invoke declarations for the ODBC driver manager, used by the 32-bit backend. Each call
    /// returns the ODBC SQLRETURN code as Int16, and callers must check it, because nothing here
    /// throws on failure.
    /// </summary>
    internal class Odbc32InteropWrapper
    {
        /// <summary>
        /// The driver manager is odbc32.dll in both 32- and 64-bit processes; the process bitness
        /// decides which copy Windows loads.
        /// </summary>
        const string Target = @"odbc32.dll";

        /// <summary>
        /// CharSet.Unicode makes .NET bind to the wide entry point and pass UTF-16, so the length
        /// arguments count characters, not bytes.
        /// </summary>
        [DllImport(Target, CharSet= CharSet.Unicode)]  
        public static extern Int16 SQLConnect(
            IntPtr connectionHandle,
            string serverName,
            Int16 nameLength1,
            string userName,
            Int16 nameLength2,
            string authentication,
            Int16 nameLength3);

        /// <summary>
        /// CharSet.Ansi here, unlike SQLConnect, so the connection string is marshalled as 8-bit
        /// text and the buffer lengths count bytes.
        /// </summary>
        [DllImport(Target, CharSet=CharSet.Ansi)]
        public static extern Int16 SQLDriverConnect(
            IntPtr hdbc,
            IntPtr hwnd,
            string szConnStrIn,	    
            Int16 cbConnStrIn,
            StringBuilder szConnStrOut,	
            Int16 cbConnStrOutMax,
            out Int16 pcbConnStrOut,
            UInt16 fDriverCompletion);

	    /// <summary>
	    /// Older ODBC 2.x allocation call; a connection can only be taken from an environment
	    /// handle that already exists.
	    /// </summary>
	    [DllImport(Target)]
	    public static extern Int16  SQLAllocConnect(
            IntPtr environmentHandle,
            out IntPtr connectionHandle);

	    /// <summary>
	    /// Yields the environment handle every other handle is derived from; it must be released
	    /// last, after all connections are freed.
	    /// </summary>
	    [DllImport(Target)]
	    public static extern Int16  SQLAllocEnv(
            out IntPtr environmentHandle);

        /// <summary>
        /// The output StringBuilder needs its capacity set to at least bufferLength before the
        /// call, or the native side can write past it.
        /// </summary>
        [DllImport(Target, CharSet = CharSet.Ansi)]
        public static extern Int16 SQLBrowseConnect(
            IntPtr handleConnection, 
            StringBuilder connectionString,
            Int16 stringLength,
            StringBuilder outConnection, 
            Int16 bufferLength,
            out Int16 stringLength2Ptr);


	    // Called to retrieve information about the driver and DBMS from the connection handle
        [DllImport(Target, CharSet = CharSet.Ansi)]
        public static extern Int16 SQLGetInfo(
            IntPtr handleConnection, 
            Int16 infoType, 
            StringBuilder outBuffer, 
            Int16 outBufferMaxLength,
            out Int16 outBufferLength);

	    /// <summary>
	    /// The input handle is Int32 in this declaration, so it can only carry a handle value that
	    /// fits in 32 bits.
	    /// </summary>
	    [DllImport(Target, CharSet= CharSet.Unicode)]
	    public static extern Int16  SQLAllocHandle(
            UInt16 handleType,
            Int32 inputHandle,
            out IntPtr outputHandle);

	    /// <summary>
	    /// SetLastError lets Marshal.GetLastWin32Error be read after the call. ODBC's own error
	    /// details still come from SQLError.
	    /// </summary>
	    [DllImport(Target, SetLastError = true)]
	    public static extern Int16  SQLSetEnvAttr(
            IntPtr envHandle,
            Int32 attribute,
            IntPtr attrValue,
            Int32 stringLength);

        /// <summary>
        /// The bound buffer and indicator must stay pinned and alive until the statement is freed
        /// or unbound, because the driver writes into them on every SQLFetch.
        /// </summary>
        [DllImport(Target)]
        public static extern Int16 SQLBindCol(
            IntPtr statementHandle,
            ushort columnNumber,
            ushort targetType,
            IntPtr targetValue,
            Int32 bufferLength,
            IntPtr strLenOrInd);

        /// <summary>
        /// Each name can be passed as null, and the paired length then tells the driver how to
        /// treat it.
        /// </summary>
        [DllImport(Target, CharSet = CharSet.Ansi)]	
        public static extern Int16  SQLTables(
            IntPtr statementHandle,
            string catalogName,	
            Int16 nameLength1,
            string schemaName,
            Int16 nameLength2,
            string tableName, 
            Int16 nameLength3,
            string tableType, 
            Int16 nameLength4);


        /// <summary>
        /// The fourth name is the column-name pattern.
        /// </summary>
        [DllImport(Target, CharSet = CharSet.Ansi)]	
        public static extern Int16  SQLColumns(
            IntPtr statementHandle,
            string catalogName,	
            Int16 nameLength1,
            string schemaName,
            Int16 nameLength2,
            string tableName, 
            Int16 nameLength3,
            string columnName, 
            Int16 nameLength4);

        /// <summary>
        /// The all-types code lists every type the source supports.
        /// </summary>
        [DllImport(Target, CharSet = CharSet.Unicode)]
        public static extern Int16 SQLGetTypeInfo(
            IntPtr statementHandle,
            Int16 dataType);

        /// <summary>
        /// Each name is paired with a character count; a null name with length 0 sets no filter.
        /// </summary>
        [DllImport(Target, CharSet = CharSet.Unicode)]
        public static extern Int16 SQLForeignKeys(
            IntPtr statementHandle,
            string pkCatalogName,
            Int16 pkCatalogNameLength,
            string pkSchemaName,
            Int16 pkSchemaNameLength,
            string pkTableName,
            Int16 pkTableNameLength,
            string fkCatalogName,
            Int16 fkCatalogNameLength,
            string fkSchemaName,
            Int16 fkSchemaNameLength,
            string fkTableName,
            Int16 fkTableNameLength);

        /// <summary>
        /// Reads a pointer attribute; a pointer is 32 bits wide in this process.
        /// </summary>
        [DllImport(Target, CharSet = CharSet.Unicode)]
        public static extern Int16 SQLGetConnectAttr(
            IntPtr hdbc,
            Int32 attribute,
            out IntPtr value,
            Int32 bufferLength,
            IntPtr stringLength);

        /// <summary>
        /// Passes a string attribute value; with CharSet.Unicode, stringLength counts characters.
        /// </summary>
        [DllImport(Target, CharSet = CharSet.Unicode)]
        public static extern Int16 SQLSetConnectAttr(
            IntPtr hdbc,
            Int32 attribute,
            string attrValue,
            Int32 stringLength);

	    /// <summary>
	    /// Moves to the next row and fills any bound columns. The loop stops on the "no data"
	    /// return code.
	    /// </summary>
	    [DllImport(Target)]
	    public static extern Int16  SQLFetch(
            IntPtr statementHandle);


	    // Used to terminate processing on a handle’s statement, close any open cursors associated with the handle, 
        // discard pending results, and, optionally, free all resources associated with the statement handle.
        [DllImport(Target, CharSet = CharSet.Ansi)]
        public static extern Int16 SQLFreeStmt(
            IntPtr statementHandle,
            UInt16 option);


	    // Called to free the environment handle.
        [DllImport(Target, CharSet = CharSet.Ansi)]
        public static extern Int16 SQLFreeEnv(
            IntPtr environmentHandle);


	    // Called to disconnect from the datasource.
        [DllImport(Target, CharSet = CharSet.Ansi)]
        public static extern Int16 SQLDisconnect(
            IntPtr connectionHandle);


	    // Called to free handle resources.
        // (The ODBC Driver Manager automatically calls SQLFreeStmt during the final call on a connection, 
        // and only calls SQLFreeHandle with a HandleType of SQL_HANDLE_DBC.)
        [DllImport(Target, CharSet = CharSet.Unicode)]
        public static extern Int16 SQLFreeHandle(
            UInt16 handleType, 
            IntPtr inputHandle);


	    // Called to execute a statement.
        [DllImport(Target, CharSet = CharSet.Unicode)]
        public static extern Int16 SQLExecDirect(
            IntPtr statementHandle, 
            string statementText, 
            int textLength);


	    // Called to report errors.
        [DllImport(Target, CharSet = CharSet.Ansi)]
        public static extern Int16 SQLError(
            IntPtr environmentHandle, 
            IntPtr connectionHandle,
            IntPtr statementHandle, 
            StringBuilder sqlstate, 
            out Int32 nativeError,
            StringBuilder messageText,
            Int16 bufferLength,
            out Int16 textLength);

        /// <summary>
        /// Receives the number of columns in the current result set; it reports zero when the
        /// statement produced none.
        /// </summary>
        [DllImport(Target, CharSet = CharSet.Unicode)]
        public static extern Int16 SQLNumResultCols(
            IntPtr statementHandle, 
            out Int32 columnCountPtr);

        /// <summary>
        /// StrLen_or_Ind gets the full data length, or the null indicator. If that length reaches
        /// BufferLength, the value was truncated.
        /// </summary>
        [DllImport(Target, CharSet = CharSet.Ansi)]
        public static extern Int16 SQLGetData(
            IntPtr StatementHandle, 
            UInt16 ColumnNumber, 
            UInt16 TargetType, 
            StringBuilder TargetValue, 
            Int32 BufferLength,
            out Int32 StrLen_or_Ind);

        /// <summary>
        /// ODBC 2.x block fetch. RowStatusArray gets one status for each row of the rowset, so it
        /// holds at least the rowset size.
        /// </summary>
        [DllImport(Target, CharSet = CharSet.Ansi)]	
        public static extern Int16 SQLExtendedFetch(
            IntPtr StatementHandle, 
            UInt16 FetchOrientation, 
            Int32 FetchOffset, 
            out IntPtr RowCountPtr, 
            [Out] UInt16[] RowStatusArray);
    }
}
