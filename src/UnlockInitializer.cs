/*
 * Fills a caller-supplied map from connection-type keys to unlock delegates, choosing one of the
 * three delegates passed in for each key: db2 and sybase get unlockProgress; drill, mongo,
 * apache-phoenix and apache-spark get unlockSimba; every other key gets unlockDummy.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.Data.Odbc;

namespace OdbcWrapper
{
    public class UnlockInitializer
    {
        /// <summary>
        /// Each key goes in with Add, so a map that already holds one of these keys throws
        /// ArgumentException at that key and keeps the entries added before it.
        /// </summary>
        public void Initialize(Dictionary<string, UnlockDriverDelegate> _unlockFunctionsMap, UnlockDriverDelegate unlockDummy, UnlockDriverDelegate unlockSimba, UnlockDriverDelegate unlockProgress)
        {
            // Lookups on these lowercase keys are case-sensitive unless the caller built the map
            // with another comparer.
            _unlockFunctionsMap.Add("mssql", unlockDummy);
            _unlockFunctionsMap.Add("azure_sql", unlockDummy);
            _unlockFunctionsMap.Add("gbq", unlockDummy);
            _unlockFunctionsMap.Add("redshift", unlockDummy);
            _unlockFunctionsMap.Add("apache-hive", unlockDummy);
            _unlockFunctionsMap.Add("impala", unlockDummy);
            _unlockFunctionsMap.Add("db2", unlockProgress);
            _unlockFunctionsMap.Add("mysql", unlockDummy);
            _unlockFunctionsMap.Add("oracle", unlockDummy);
            _unlockFunctionsMap.Add("postgres", unlockDummy);
            _unlockFunctionsMap.Add("sybase", unlockProgress);
            _unlockFunctionsMap.Add("teradata", unlockDummy);
            _unlockFunctionsMap.Add("hive", unlockDummy);
            _unlockFunctionsMap.Add("presto", unlockDummy);
            _unlockFunctionsMap.Add("drill", unlockSimba);
            _unlockFunctionsMap.Add("mongo", unlockSimba);
            _unlockFunctionsMap.Add("apache-phoenix", unlockSimba);
            _unlockFunctionsMap.Add("apache-spark", unlockSimba);
            _unlockFunctionsMap.Add("snowflake", unlockDummy);
        }
    }
}
