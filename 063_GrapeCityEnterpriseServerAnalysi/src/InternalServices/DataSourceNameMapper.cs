/*
 * Translates original table and column names to configured display names, returning the original
 * name when no mapping applies. The constructor flattens the list of table mapping configurations
 * into a case-insensitive dictionary keyed by original table name. Each entry holds the table
 * display name and a case-insensitive column map. Lookups build the key as "schema.table", or just
 * the table when the schema is empty, so configured keys must use the same form to match.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping;
using GrapeCity.Enterprise.Server.AnalysisModel.DataSourceModels;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices
{
    internal class DataSourceNameMapper : IDataSourceNameMapper
    {
        //key: TableOriginalName value: TableDisplayName and Columns<Original Name, Display Name> map.
        private readonly Dictionary<string, (string TableDisplayName, Dictionary<string, string> ColumnMap)> _map;
        private readonly string _provider;

        public DataSourceNameMapper(List<TableMappingInfo> mappingConfigs, string provider)
        {
            _map = new Dictionary<string, (string TableDisplayName, Dictionary<string, string> ColumnMap)>(StringComparer.OrdinalIgnoreCase);
            if (mappingConfigs != null && mappingConfigs.Any())
            {
                foreach (var item in mappingConfigs)
                {
                    var columnMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    if (item.Columns != null && item.Columns.Any())
                    {
                        foreach (var column in item.Columns)
                        {
                            // Add throws on a duplicate column original name, compared
                            // case-insensitively. The same applies to duplicate table names below.
                            columnMap.Add(column.ColumnOriginalName, column.ColumnDisplayName);
                        }
                    }

                    _map.Add(item.TableOriginalName, (item.TableDisplayName, columnMap));
                }
            }

            _provider = provider;
        }

        public string MapColumnName(string schemaName, string originalTableName, string originalColumnName)
        {
            var tableName = GetTableFullName(schemaName, originalTableName);
            // Returns the mapped column name only when the table and column are both found and the
            // display name is non-empty. Otherwise the fallback below is tried.
            if (_map.TryGetValue(tableName, out (string TableDisplayName, Dictionary<string, string> ColumnMap) columnMap) && columnMap.ColumnMap.TryGetValue(originalColumnName, out string columnMapName) && !string.IsNullOrEmpty(columnMapName)) return columnMapName;
            //Some providers will return schema name with uppercase in GetSchema() of npgsql,
            //but it will return correct schema name with lowercase when we insert data.
            //We have to get the schema name from the current mapping to be compatible with old version.
            if (Constants.PROVIDER_WITH_NO_SCHEMA.Contains(_provider))
            {
                // For providers in the list, checked case-sensitively here, the first key that
                // ends with the table name (ignoring case) is used, whatever its schema. For
                // example, schema "public" and table "orders" can still match the key
                // "sales.orders".
                var key = _map.Keys.Where(key => key.ToLower().EndsWith(originalTableName.ToLower())).FirstOrDefault();
                if (!string.IsNullOrEmpty(key) && _map.TryGetValue(key, out columnMap) && columnMap.ColumnMap.TryGetValue(originalColumnName, out columnMapName) && !string.IsNullOrEmpty(columnMapName)) return columnMapName;
            }

            return originalColumnName;
        }

        public string MapTableName(string schemaName, string originalTableName)
        {
            var tableName = GetTableFullName(schemaName, originalTableName);
            if (_map.TryGetValue(tableName, out (string TableDisplayName, Dictionary<string, string> ColumnMap) columnMap) && !string.IsNullOrEmpty(columnMap.TableDisplayName))
            {
                // Only the last dot-separated segment is returned, so a display name of
                // "Sales.Orders" yields "Orders".
                var dataSchemaArray = columnMap.TableDisplayName.Split('.');
                return dataSchemaArray[dataSchemaArray.Length - 1];
            }

            return originalTableName;
        }

        private string GetTableFullName(string schemaName, string tableName)
        {
            if (string.IsNullOrEmpty(schemaName))
            {
                return tableName;
            }

            return $"{schemaName}.{tableName}";
        }
    }
}
