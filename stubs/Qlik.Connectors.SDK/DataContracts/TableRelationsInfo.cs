// Stand-in for the connector SDK's TableRelationsInfo: holds only what OdbcWrapper sets.
namespace Qlik.Connectors.SDK.Common.DataContracts
{
    public class TableRelationsInfo
    {
        public string PrimaryKeyTable { get; set; }
        public string PrimaryKeyColumn { get; set; }
        public string ForeignKeyTable { get; set; }
        public string ForeignKeyColumn { get; set; }
    }
}
