/*
 * Selects which ODBC bitness to use, or to choose automatically.
 */
namespace OdbcWrapper
{
    public enum OdbcWrapperCreateMode
    {
        Odbc32,
        Odbc64,
        Automatic
    }
}
