/*
 * Result codes of native ODBC calls; success codes are non-negative, failures negative.
 */
namespace OdbcWrapper
{
    public enum SqlReturnCode
    {
        SqlSuccess = 0,
        SqlSuccessWithInfo = 1,
        SqlStillExecuting = 2,
        SqlNeedData = 99,
        SqlNoData = 100,
        SqlError = -1,
        SqlInvalidHandle = -2
    }
}
