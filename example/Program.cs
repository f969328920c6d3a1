/*
 * Parses a job name and a connection string from the command line, calls the matching method of
 * the wrapper from OdbcWrapper.Create, and prints each returned item on its own line. List jobs
 * turn each result into one text line, while unlock and tag only run for their effect. Exit code 0
 * means the job finished and 2 means the arguments did not fit the usage text. Exit code 1 means
 * the wrapper threw, and only the exception message goes to standard error.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;

namespace OdbcWrapper.Example
{
    /// <summary>
    /// Runs one job of the wrapper against a connection string and prints one item per line.
    /// </summary>
    internal static class Program
    {
        private const string Usage = @"usage: OdbcWrapperExample.exe JOB CONNECTION_STRING [ARGUMENTS]
  databases CS DRIVER_NAME
  owners    CS DRIVER_NAME
  tables    CS CATALOG OWNER DRIVER_NAME
  columns   CS CATALOG OWNER TABLE DRIVER_NAME
  types     CS
  relations CS CATALOG OWNER TABLE DRIVER_NAME
  unlock    CS
  tag       CS APPLICATION_NAME";

        private static int Main(string[] args)
        {
            // The library logs through log4net: its warnings and errors go to standard error.
            log4net.Config.BasicConfigurator.Configure(new log4net.Appender.ConsoleAppender
                { Target = log4net.Appender.ConsoleAppender.ConsoleError, Layout = new log4net.Layout.SimpleLayout() });
            var wrapper = OdbcWrapper.Create();
            try
            {
                // This is read before the switch, so every job, an unknown one included, needs at
                // least two arguments. With fewer, the IndexOutOfRangeException handler below
                // prints the usage instead.
                var cs = args[1];
                switch (args[0])
                {
                    case "databases":
                        // The connection type argument is passed as null by every job here, and
                        // neither backend shown reads it.
                        Print(wrapper.GetDatabaseNames(cs, null, args[2]));
                        break;
                    case "owners":
                        Print(wrapper.GetDatabaseOwners(cs, null, args[2]));
                        break;
                    case "tables":
                        Print(wrapper.GetTablesAndViews(cs, null, args[2], args[3], args[4]));
                        break;
                    case "columns":
                        Print(wrapper.GetColumns(cs, null, args[2], args[3], args[4], args[5]).Select(field => field.Name + " " + field.Type));
                        break;
                    case "types":
                        Print(wrapper.GetDataTypes(cs, null).Select(type => type.Key + " " + type.Value));
                        break;
                    case "relations":
                        // The example prints each relation as foreign-key column first and the
                        // primary-key column it points to second, for example orders.customer_id
                        // -> customers.id.
                        Print(wrapper.GetTableRelations(cs, args[2], args[3], args[4], args[5])
                            .Select(relation => relation.ForeignKeyTable + "." + relation.ForeignKeyColumn + " -> " + relation.PrimaryKeyTable + "." + relation.PrimaryKeyColumn));
                        break;
                    case "unlock":
                        wrapper.UnlockSimbaDriver(cs);
                        break;
                    case "tag":
                        // The tag job needs an open connection of its own, because the wrapper
                        // sets an attribute on that connection's native handle. Disposing it
                        // closes the connection once the attribute call has returned.
                        using (var connection = new OdbcConnection(cs))
                        {
                            connection.Open();
                            wrapper.AddApplicationToSnowlakeConnection(connection, args[2]);
                        }
                        break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
                return 0;
            }
            catch (IndexOutOfRangeException)
            {
                // Too few arguments for the chosen job also end here, because the case reads past
                // the end of args.
                Console.Error.WriteLine(Usage);
                return 2;
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception.Message);
                return 1;
            }
        }

        private static void Print(IEnumerable<string> items)
        {
            foreach (var item in items)
            {
                Console.WriteLine(item);
            }
        }
    }
}
