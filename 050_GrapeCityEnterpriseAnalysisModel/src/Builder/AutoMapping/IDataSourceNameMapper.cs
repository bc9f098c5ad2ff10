/*
 * Declares how a schema's table and column names are turned into other names, keyed by schema and
 * original table.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping
{
    public interface IDataSourceNameMapper
    {
        public string MapTableName(string schemaName, string originalTableName);
        public string MapColumnName(string schemaName, string originalTableName, string originalColumnName);
    }
}
