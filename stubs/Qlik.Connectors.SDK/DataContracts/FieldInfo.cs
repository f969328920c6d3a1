// Stand-in for the connector SDK's FieldInfo: holds only what OdbcWrapper sets.
namespace Qlik.Connectors.SDK.Common.DataContracts
{
    public class FieldInfo
    {
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
