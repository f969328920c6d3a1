/*
 * Callback given a statement handle and connection string.
 */
using System;

namespace OdbcWrapper
{
    public delegate void UnlockDriverDelegate(IntPtr stmtHandle, string connectionString);
}
