/*
 * Runs each public job of the wrapper from OdbcWrapper.Create against a PostgreSQL database
 * through psqlODBC, checking results and the messages thrown on error paths. The expected names
 * describe the database the tests assume: schemas public and archive, the names customers, orders
 * and customer_orders, and one foreign key from orders to customers. The connection string comes
 * from ODBCWRAPPER_TEST_CONNECTION when that variable is set. Driver name postgres is used
 * wherever the unlock step has to pass.
 */
using log4net.Appender;
using log4net.Core;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using Xunit;

namespace OdbcWrapper.Tests
{
    /// <summary>
    /// Each job of the wrapper, and the error paths it rests on, against the test database that
    /// testdb.sql makes, through psqlODBC.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Setting the environment variable points the tests at another server, and the fallback
        /// targets a local server on the default port.
        /// </summary>
        private static readonly string ConnectionString = Environment.GetEnvironmentVariable("ODBCWRAPPER_TEST_CONNECTION")
            ?? "Driver={PostgreSQL Unicode};Server=localhost;Port=5432;Database=odbcwrapper_test;Uid=odbcwrapper;Pwd=odbcwrapper;";
        private const string Catalog = "odbcwrapper_test";

        /// <summary>
        /// xUnit creates a new instance of the test class for each test, so each test gets a fresh
        /// wrapper.
        /// </summary>
        private readonly IOdbcWrapper _wrapper = OdbcWrapper.Create();

        [Fact]
        public void CreatePicksTheBackendOfTheModeAndRefusesAnUnknownMode()
        {
            // Without a mode, Create follows the process bitness, and 8-byte pointers select the
            // 64-bit backend.
            Assert.Equal(IntPtr.Size == 8 ? "OdbcWrapper64" : "OdbcWrapper32", _wrapper.GetType().Name);
            Assert.Equal("OdbcWrapper32", OdbcWrapper.Create(OdbcWrapperCreateMode.Odbc32).GetType().Name);
            Assert.Equal("OdbcWrapper64", OdbcWrapper.Create(OdbcWrapperCreateMode.Odbc64).GetType().Name);
            var error = Assert.Throws<ArgumentException>(() => OdbcWrapper.Create((OdbcWrapperCreateMode)42));
            Assert.Equal("Unsupported create mode.", error.Message);
        }

        [Fact]
        public void DatabasesHoldTheTestDatabase()
        {
            Assert.Contains(Catalog, _wrapper.GetDatabaseNames(ConnectionString, null, "postgres"));
        }

        [Fact]
        public void OwnersAreTheSchemas()
        {
            var owners = _wrapper.GetDatabaseOwners(ConnectionString, null, "postgres");
            Assert.Contains("public", owners);
            Assert.Contains("archive", owners);
        }

        [Fact]
        public void TablesAndViewsOfAnOwner()
        {
            // The names are sorted before comparing, so the test does not rely on the order the
            // driver returns.
            Assert.Equal(new[] { "customer_orders", "customers", "orders" },
                _wrapper.GetTablesAndViews(ConnectionString, null, Catalog, "public", "postgres").OrderBy(name => name));
            Assert.Equal(new[] { "old_orders" }, _wrapper.GetTablesAndViews(ConnectionString, null, Catalog, "archive", "postgres"));
        }

        [Fact]
        public void ColumnsWithTheirTypeNames()
        {
            var columns = _wrapper.GetColumns(ConnectionString, null, Catalog, "public", "orders", "postgres");
            // Order follows the SQLColumns rows, and the type names come from TypeName applied to
            // each DATA_TYPE code.
            Assert.Equal(new[] { "id SQL_INTEGER", "customer_id SQL_INTEGER", "placed SQL_TYPE_DATE" },
                columns.Select(column => column.Name + " " + column.Type));
        }

        [Fact]
        public void ColumnOfATypeCodeTheEnumDoesNotHoldIsUnknown()
        {
            // psqlODBC's Unicode driver reports varchar as SQL_WVARCHAR (-9), which SqlDataTypes lacks.
            var name = _wrapper.GetColumns(ConnectionString, null, Catalog, "public", "customers", "postgres").Single(column => column.Name == "name");
            Assert.Equal("SQL_UNKNOWN_TYPE", name.Type);
        }

        [Fact]
        public void DataTypesPairNameAndCode()
        {
            var types = _wrapper.GetDataTypes(ConnectionString, null);
            // Keys are the driver's own type names, and values are the numeric codes as text, read
            // from the bound character buffers.
            Assert.Contains(new KeyValuePair<string, string>("int4", "4"), types);
            Assert.Contains(new KeyValuePair<string, string>("date", "91"), types);
        }

        [Fact]
        public void RelationsOfATableWithAForeignKey()
        {
            // Only orders declares a foreign key. Customers is referenced but declares none, so
            // its result is empty, which shows the query follows the named table's own foreign
            // keys.
            var relation = Assert.Single(_wrapper.GetTableRelations(ConnectionString, Catalog, "public", "orders", "postgres"));
            Assert.Equal("orders.customer_id -> customers.id",
                relation.ForeignKeyTable + "." + relation.ForeignKeyColumn + " -> " + relation.PrimaryKeyTable + "." + relation.PrimaryKeyColumn);
            Assert.Empty(_wrapper.GetTableRelations(ConnectionString, Catalog, "public", "customers", "postgres"));
        }

        [Fact]
        public void UnlockIsRefusedByADriverWithoutTheUnlockAttribute()
        {
            // The driver used here does not answer the unlock-function attribute, so
            // UnlockSimbaDriver fails at its first check.
            var error = Assert.Throws<Exception>(() => _wrapper.UnlockSimbaDriver(ConnectionString));
            Assert.Equal("ODBC Wrapper: Unable to get SQL Connect Attr.", error.Message);
        }

        [Fact]
        public void TagThatTheDriverRefusesIsAWarningAndTheConnectionStaysUsable()
        {
            var log = new MemoryAppender();
            // Captures log4net events in memory so the warning can be checked after the connection
            // is closed.
            log4net.Config.BasicConfigurator.Configure(log);
            using (var connection = new OdbcConnection(ConnectionString))
            {
                connection.Open();
                _wrapper.AddApplicationToSnowlakeConnection(connection, "odbcwrapper-tests");
                using (var command = new OdbcCommand("SELECT count(*) FROM customers", connection))
                {
                    // A query on the same connection still runs after the refused attribute, and
                    // customers is expected to hold no rows.
                    Assert.Equal(0L, Convert.ToInt64(command.ExecuteScalar()));
                }
            }
            Assert.Contains(log.GetEvents(), logged => logged.Level == Level.Warn && logged.RenderedMessage.Contains("odbcwrapper-tests"));
        }

        [Theory]
        [InlineData("nosuch", "ODBC Wrapper: Unable to unlock driver.")]
        [InlineData("db2", "ODBC Wrapper: Unable to unlock driver.")]
        [InlineData("drill", "ODBC Wrapper: Unable to get SQL Connect Attr.")]
        public void UnlockStepRefusesWhatItCannotUnlock(string driverName, string message)
        {
            // GetDatabaseNames is used only to reach the unlock step. The unregistered name and
            // db2 fail with the unlock message, while drill fails with the message that, in the
            // backends shown, only UnlockSimbaDriver's attribute check raises.
            var error = Assert.Throws<Exception>(() => _wrapper.GetDatabaseNames(ConnectionString, null, driverName));
            Assert.Equal(message, error.Message);
        }

        [Fact]
        public void WrongPasswordCannotConnect()
        {
            // Only the password changes, so the failure comes from the SQLDriverConnect check
            // inside Connect.
            var error = Assert.Throws<Exception>(() => _wrapper.GetDatabaseOwners(ConnectionString.Replace("Pwd=odbcwrapper", "Pwd=wrong"), null, "postgres"));
            Assert.Equal("ODBC Wrapper: Unable to connect to ODBC data source.", error.Message);
        }
    }
}
