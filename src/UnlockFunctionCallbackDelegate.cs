/*
 * Callback that receives an unlock key and reports an ODBC result.
 */
namespace OdbcWrapper
{
    public delegate SqlReturnCode UnlockFunctionCallbackDelegate(string driverUnlockKey);
}
