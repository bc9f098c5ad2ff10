/*
 * Adjusts schema queries for ElasticSearch so that tables whose names start with a dot are hidden.
 * Table and view lists are filtered, and column queries for dot-named tables return an empty
 * schema. A column query with no table restriction is answered by querying each remaining table
 * and merging the results into one table.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using System.Data.Common;
using System.Data;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.ElasticSearch
{
    public sealed class ProxiedElasticSearchSchemaUnifier : SchemaUnifierBase
    {
        public override DataTable UnifySchema(DbConnection connection, string collectionName, string[] restrictionValues)
        {
            // Collection names match in any case, and any collection other than these three passes
            // straight through.
            switch (collectionName.ToLower())
            {
                case "tables":
                case "views":
                    var result = connection.GetSchema(collectionName, restrictionValues);
                    FilterSystemTable(result);
                    return result;
                case "columns":
                    // Slot 2 holds the table name, as in the four-slot restriction array used for
                    // the table preview.
                    if (restrictionValues != null && !string.IsNullOrEmpty(restrictionValues[2]) && restrictionValues[2].StartsWith("."))
                    {// 系统表不返回列
                        return CreateEmptySchema("columns");
                    }
                    break;
                default:
                    return connection.GetSchema(collectionName, restrictionValues);
            }
            if (restrictionValues != null && !string.IsNullOrEmpty(restrictionValues[2]))
            {// 本身 table 的过滤条件都不为空
                return connection.GetSchema(collectionName, restrictionValues);
            }
            var allColumns = CreateEmptySchema("columns");
            // The IsSubTable column is switched to string before any per-table rows are merged in.
            allColumns.Columns["IsSubTable"].DataType = typeof(string);
            var tables = connection.GetSchema("tables");
            FilterSystemTable(tables);
            if (restrictionValues == null)
            {
                // A null array becomes four empty slots, but a caller's array is reused and its
                // slot 2 is overwritten.
                restrictionValues = new string[4];
            }
            for (int i = 0; i < tables.Rows.Count; i++)
            {
                // Only slot 2 changes on each pass, so the other restrictions apply to every
                // table.
                restrictionValues[2] = tables.Rows[i]["TableName"] as string;
                var tableColumn = connection.GetSchema("columns", restrictionValues);
                allColumns.Merge(tableColumn);
            }

            return allColumns;
        }

        // 删除.开头的系统表
        private void FilterSystemTable(DataTable orignTable)
        {
            // Walks backwards so removing a row does not shift the rows still to be checked.
            for (int i = orignTable.Rows.Count - 1; i >= 0; i--)
            {
                if ((orignTable.Rows[i]["TableName"] as string).StartsWith("."))
                {
                    orignTable.Rows.RemoveAt(i);
                }
            }
        }
    }
}
