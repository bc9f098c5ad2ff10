using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.CotManager.Abstractions;

namespace GrapeCity.Enterprise.CotManager.Internal.Servicing
{
    /// <summary>
    /// The MonetDB statements of the COT tables: all live in schema "cyravex", each named by its
    /// COT key, with the row id column "_id" and a "{column}_sort" copy of each text column.
    /// </summary>
    public class MonetDbSqlBuilder
    {
        public const string SchemaName = "cyravex";
        public const string RowIdColumn = "_id";
        public const string SortColumnSuffix = "_sort";

        public string CreateSchema() => $"create schema if not exists {Quote(SchemaName)};";

        public string CreateTable(string cotKey, IReadOnlyList<(string colName, CotColumnLogicalDataType dataType)> columns, bool addSortColumns)
        {
            var definitions = new[] { $"{Quote(RowIdColumn)} bigint" }
                .Concat(columns.Select(c => $"{Quote(c.colName)} {DataTypeHelper.LogicalDataTypeToMonetDataType(c.dataType)}"));
            if (addSortColumns)
            {
                definitions = definitions.Concat(columns.Where(c => c.dataType == CotColumnLogicalDataType.Text)
                    .Select(c => $"{Quote(c.colName + SortColumnSuffix)} clob"));
            }
            return $"create table {Table(cotKey)}({string.Join(", ", definitions)});";
        }

        public string CopyBinaryFilesIntoTable(string cotKey, string[] filePaths)
        {
            return $"copy binary into {Table(cotKey)} from ({string.Join(", ", filePaths.Select(f => Literal(f.Replace("\\", "\\\\"))))});";
        }

        public string DropTableIfExist(string cotKey) => $"drop table if exists {Table(cotKey)};";

        public string DeleteRows(string cotKey, long exclusiveStartRowId) => $"delete from {Table(cotKey)} where {Quote(RowIdColumn)} >= {exclusiveStartRowId};";

        public string RemoveNullValueMarker(string cotKey, string columnName, CotColumnLogicalDataType dataType)
            => $"update {Table(cotKey)} set {Quote(columnName)} = null where {Quote(columnName)} = {dataType.GetNullMarkerTextValue()};";

        private static string Table(string cotKey) => $"{Quote(SchemaName)}.{Quote(cotKey)}";

        private static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        private static string Literal(string value) => "'" + value.Replace("'", "''") + "'";
    }
}
