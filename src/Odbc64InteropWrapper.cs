using System;
using System.Runtime.InteropServices;
using System.Text;

namespace OdbcWrapper
{
    /// <summary>
    /// The same entry points as the 32-bit wrapper, with pointer-sized handle parameters for the
    /// 64-bit backend. Several calls are overloaded so callers can pass a value, a pointer or an
    /// array.
    /// </summary>
    internal class Odbc64InteropWrapper
    {
        /// <summary>
        /// Same DLL name as the 32-bit wrapper; in a 64-bit process it resolves to the 64-bit
        /// driver manager.
        /// </summary>
        const string Target = @"odbc32.dll";

        /// <summary>
        /// Wide entry point, so the length arguments count UTF-16 characters.
        /// </summary>
        [DllImport(Target, CharSet=CharSet.Unicode)]  
        public static extern Int16 SQLConnect(
            IntPtr connectionHandle,
            string serverName,
            Int16 nameLength1,
            string userName,
            Int16 nameLength2,
            string authentication,
            Int16 nameLength3);

        /// <summary>
        /// Unicode here, unlike the Ansi declaration in Odbc32InteropWrapper. The in and out
        /// lengths are therefore character counts.
        /// </summary>
        [DllImport(Target, CharSet=CharSet.Unicode)]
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
	    /// Only valid on an environment whose ODBC version attribute has already been set.
	    /// </summary>
	    [DllImport(Target)]
	    public static extern Int16  SQLAllocConnect(
            IntPtr environmentHandle,
            out IntPtr connectionHandle);

	    /// <summary>
	    /// The environment is the root handle; free it only after every connection and statement
	    /// made from it.
	    /// </summary>
	    [DllImport(Target)]
	    public static extern Int16  SQLAllocEnv(
            out IntPtr environmentHandle);

        /// <summary>
        /// The outConnection capacity must be at least bufferLength, because the driver writes up
        /// to that many bytes.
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
	    /// Unlike the 32-bit import, inputHandle is IntPtr here, so a full 64-bit parent handle is
	    /// passed intact.
	    /// </summary>
	    [DllImport(Target, CharSet= CharSet.Unicode)]
	    public static extern Int16  SQLAllocHandle(
            UInt16 handleType,
            IntPtr inputHandle,
            out IntPtr outputHandle);

        /// <summary>
        /// This overload is for attributes whose value is a pointer.
        /// </summary>
        [DllImport(Target, SetLastError = true)]
        public static extern Int16 SQLSetEnvAttr(
            IntPtr envHandle,
            Int32 attribute,
            IntPtr attrValue,
            Int32 stringLength);

        /// <summary>
        /// This overload is for integer attributes, such as the ODBC version, which pass the value
        /// itself in the pointer slot.
        /// </summary>
        [DllImport(Target, SetLastError = true)]
        public static extern Int16 SQLSetEnvAttr(
            IntPtr envHandle,
            Int32 attribute,
            Int32 attrValue,
            Int32 stringLength);
        
        /// <summary>
        /// These overloads differ only in how attrValue is marshalled. Pick the one matching the
        /// attribute's type, because the native side reads the argument as either a value or an
        /// address. A deferred pointer attribute keeps the address: an array is pinned only for
        /// the call, so the caller keeps it pinned until the statement is freed.
        /// </summary>
        [DllImport(Target, SetLastError = true)]
        public static extern Int16 SQLSetStmtAttr(
            IntPtr statementHandle,
            Int32 attribute,
            UInt64[] attrValue,
            Int32 stringLength);
	    
        [DllImport(Target, SetLastError = true)]
        public static extern Int16 SQLSetStmtAttr(
            IntPtr statementHandle,
            Int32 attribute,
            UInt32 attrValue,
            Int32 stringLength);
	    
        [DllImport(Target, SetLastError = true)]
        public static extern Int16 SQLSetStmtAttr(
            IntPtr statementHandle,
            Int32 attribute,
            IntPtr attrValue,
            Int32 stringLength);
	    
        [DllImport(Target, SetLastError = true)]
        public static extern Int16 SQLSetStmtAttr(
            IntPtr statementHandle,
            Int32 attribute,
            IntPtr[] attrValue,
            Int32 stringLength);
	    
        [DllImport(Target, SetLastError = true)]
        public static extern Int16 SQLSetStmtAttr(
            IntPtr statementHandle,
            Int32 attribute,
            Int32 attrValue,
            Int32 stringLength);

	    /// <summary>
	    /// stringLength gets the byte count only for string or binary attributes.
	    /// </summary>
	    [DllImport(Target, SetLastError = true)]
	    public static extern Int16  SQLGetStmtAttr(
            IntPtr statementHandle,
            Int32 attribute,
            out IntPtr attrValue,
            Int32 bufferLength,
            out Int32 stringLength);

        /// <summary>
        /// The driver writes the indicator at strLenOrInd on each fetch, so that memory must
        /// outlive every fetch.
        /// </summary>
        [DllImport(Target, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int16 SQLBindCol(
            IntPtr statementHandle,
            ushort columnNumber,
            Int16 targetType,
            IntPtr targetValue,
            Int32 bufferLength,
            IntPtr strLenOrInd);

        /// <summary>
        /// HandleRef keeps the managed owner of the buffer reachable during the call only; the
        /// buffer itself must outlive every fetch.
        /// </summary>
        [DllImport(Target, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int16 SQLBindCol(
            IntPtr statementHandle,
            ushort columnNumber,
            Int16 targetType,
            HandleRef targetValue,
            Int64 bufferLength,
            IntPtr strLenOrInd);

        /// <summary>
        /// This overload passes a 64-bit buffer length, matching SQLLEN on 64-bit builds.
        /// </summary>
        [DllImport(Target, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int16 SQLBindCol(
            IntPtr statementHandle,
            ushort columnNumber,
            Int16 targetType,
            [Out] IntPtr targetValue,
            Int64 bufferLength,
            [Out] IntPtr strLenOrInd);

        /// <summary>
        /// The array is pinned only for the call, and the driver writes into it on every fetch, so
        /// the caller keeps it pinned until the statement is freed.
        /// </summary>
        [DllImport(Target, CallingConvention = CallingConvention.Cdecl)]
        public static extern Int16 SQLBindCol(
            IntPtr statementHandle,
            ushort columnNumber,
            Int16 targetType,
            [In] [Out] byte[] targetValue,
            Int64 bufferLength,
            [In] [Out] IntPtr strLenOrInd);

        /// <summary>
        /// The length, type, size, digits and nullable outputs are raw pointers, so the caller must
        /// supply native memory of the correct width for each.
        /// </summary>
        [ DllImport(Target,CallingConvention = CallingConvention.Cdecl)]
		public static extern Int16 SQLDescribeCol(IntPtr statementHandle, 
            ushort columnNumber,
            StringBuilder columnName,
			Int16 bufferLength,
			IntPtr nameLengthPtr,
			IntPtr dataTypePtr,
			IntPtr columnSizePtr,
			IntPtr decimalDigitsPtr,
			IntPtr nullablePtr);

        /// <summary>
        /// The fourth name is the table-type filter.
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
        /// The dataType code selects which types are returned; the all-types code lists every type
        /// the source supports.
        /// </summary>
        [DllImport(Target, CharSet = CharSet.Unicode)]
        public static extern Int16 SQLGetTypeInfo(
            IntPtr statementHandle,
            Int16 dataType);

        [DllImport(Target, CharSet = CharSet.Unicode)]	
	    public static extern Int16  SQLFetch(
            IntPtr statementHandle);

        /// <summary>
        /// Unlike SQLExtendedFetch, this returns no row count or status array; those come from
        /// statement attributes.
        /// </summary>
        [DllImport(Target, CharSet = CharSet.Unicode)]
        public static extern Int16 SQLFetchScroll(
          IntPtr statementHandle,
          UInt16 FetchOrientation,
          Int64 FetchOffset);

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
        [DllImport(Target, CharSet = CharSet.Unicode)]	
	    private static extern Int16 SQLError(
            IntPtr environmentHandle, 
            IntPtr connectionHandle,
            IntPtr statementHandle, 
            StringBuilder sqlstate, 
            out Int32 nativeError,
            StringBuilder messageText,
            Int16 bufferLength,
            out Int16 textLength);

        /// <summary>
        /// Reports zero columns when the statement produced no result set.
        /// </summary>
        [DllImport(Target, CharSet = CharSet.Unicode)]
        public static extern Int16 SQLNumResultCols(
            IntPtr statementHandle, 
            out Int32 columnCountPtr); 

        /// <summary>
        /// A return length of BufferLength or more means the value was cut short.
        /// </summary>
        [DllImport(Target, CharSet = CharSet.Ansi)]
        public static extern Int16 SQLGetData(
            IntPtr StatementHandle, 
            UInt16 ColumnNumber, 
            UInt16 TargetType, 
            StringBuilder TargetValue, 
            Int64 BufferLength,
            out Int64 StrLen_or_Ind);

        /// <summary>
        /// RowStatusArray gets one status for each row of the rowset, so it holds at least the
        /// rowset size.
        /// </summary>
        [DllImport(Target, CharSet = CharSet.Ansi)]	
        public static extern Int16 SQLExtendedFetch(
            IntPtr StatementHandle,
            UInt16 FetchOrientation,
            Int64 FetchOffset,
            out IntPtr RowCountPtr,
            [Out] UInt16[] RowStatusArray);

        /// <summary>
        /// Each name is paired with a character count. Fill either the primary-key names or the
        /// foreign-key names, depending on which relations are wanted.
        /// </summary>
        [DllImport(Target, CharSet = CharSet.Unicode)]
        public static extern Int16 SQLForeignKeys(
            IntPtr statementHandle,
            string pkCatalogName,
            int pkCatalogNameLength,
            string pkSchemaName,
            int pkSchemaNameLength,
            string pkTableName,
            int pkTableNameLength,
            string fkCatalogName,
            int fkCatalogNameLength,
            string fkSchemaName,
            int fkSchemaNameLength,
            string fkTableName,
            int fkTableNameLength);

        /// <summary>
        /// Reads a connection attribute as a pointer-sized value; stringLength receives the
        /// length output.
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
    }
}
