/*
 * Carries one data source parameter's settings as plain settable properties: name, default, type
 * name, multi-value flag, delimiter and table. Nothing validates them.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.Provider
{
    public struct DataSourceParameterDefinition
    {
        public string Name { get; set; }
        public string DefaultValue { get; set; }
        public string DataType { get; set; }
        public bool IsMultivalued { get; set; }
        public string Delimiter { get; set; }
        public string TableName { get; set; }
    }
}
