/*
 * Builds SQL text for pushed datasets, whose tables all live in one fixed schema. Each method
 * returns one statement or one fragment, and callers chain them, for example BuildWhereClause into
 * DeleteInsertedRows, or a transaction start and commit around the others. Most names are quoted
 * with QuoteFiledName, which doubles embedded quotes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Grapecity.Enterprise.Server.Dataset.Helper;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    /// <summary>
    /// Build sql script for inner use in dataset plugin <see cref="PushDatasetService"/>.
    /// </summary>
    internal static class PushDatasetSqlBuilder
    {
        /// <summary>
        /// Pushed dataset data schema name.
        /// </summary>
        public const string SchemaName = "cyravex_push_dataset";

        /// <summary>
        /// A limit is added only when rowLimit is positive; ("table_1", 100) gives select * from
        /// cyravex_push_dataset."table_1" limit 100; and a null limit gives the statement with no
        /// trailing semicolon.
        /// </summary>
        public static string SelectRows(string tableName, int? rowLimit)
        {
            var sql = new StringBuilder();
            sql.Append($"select * from {SchemaName}.{QuoteFiledName(tableName)}");
            if (rowLimit != null && rowLimit > 0)
            {
                sql.Append($" limit {rowLimit};");
            }

            return sql.ToString();
        }

        /// <summary>
        /// Build copy-binary-into-table sql script, also using 'on client' if needed.
        /// </summary>
        public static string CopyBinaryFilesIntoTable(
            string tableName,
            string[] filePaths,
            bool targetingRemoteDatabase)
        {
            // Backslashes in the paths are doubled for the quoted literals; all paths but the last
            // are each followed by "', '", and the last is appended after the loop, so an empty
            // array makes Last() throw.
            var sql = new StringBuilder();
            sql.Append($"copy binary into \"{SchemaName}\".\"");
            sql.Append(tableName);
            sql.Append("\" from ('");

            // Sample: copy binary into cyravex_push_dataset."1" from ('abs.bin','def.bin') on client;
            for (int i = 0; i < filePaths.Length - 1; i++)
            {
                sql.Append(filePaths[i].Replace("\\", "\\\\"));
                sql.Append("', '");
            }
            sql.Append(filePaths.Last().Replace("\\", "\\\\"));

            sql.Append("') ");
            if (targetingRemoteDatabase)
            {
                sql.Append("on client ");
            }

            sql.Append(";");
            return sql.ToString();
        }

        /// <summary>
        /// The where clause is appended as it is, so it must already start with "where", as
        /// BuildWhereClause produces; a blank clause deletes every row.
        /// </summary>
        public static string DeleteInsertedRows(string tableName, string whereClause)
        {
            var sql = new StringBuilder();
            sql.Append($"delete from {SchemaName}.{QuoteFiledName(tableName)}");
            if (!string.IsNullOrWhiteSpace(whereClause))
            {
                sql.Append($" {whereClause}");
            }

            sql.Append(";");
            return sql.ToString();
        }

        public static string CreateTable(string tableName, IEnumerable<Column> columns)
        {
            var sql = new StringBuilder();
            sql.Append($"create table {SchemaName}.{QuoteFiledName(tableName)}(");

            var colStrBuilder = new List<string>();
            foreach (var col in columns)
            {
                // Each column becomes its quoted name followed by the type that
                // PushDatasetDataTypeHelper maps from its logical type.
                var colStr = "\"" + col.DbColumnName + "\"" + " "
                + PushDatasetDataTypeHelper.LogicalDataTypeToMonetDataType(col.Type);
                colStrBuilder.Add(colStr);
            }

            sql.Append(string.Join(", ", colStrBuilder));
            sql.Append(");");
            return sql.ToString();
        }

        public static string DropTableIfExist(string tableName)
        {
            var sql = new StringBuilder();
            sql.Append($"drop table if exists ");
            sql.Append(SchemaName);
            sql.Append(".");
            sql.Append(QuoteFiledName(tableName));
            // With cascade, objects that depend on the table are dropped along with it.
            sql.Append(" cascade;");
            return sql.ToString();
        }

        public static string RenameTable(string oldTableName, string newTableName)
        {
            return $"alter table \"{SchemaName}\".\"{oldTableName}\" rename to \"{newTableName}\";";
        }

        public static string CreateSchema()
        {
            return $"create schema if not exists {SchemaName};";
        }

        public static string BuildWhereClause(ClearDataParam clearDataParam)
        {
            // A null parameter or a blank column name gives an empty string, which makes
            // DeleteInsertedRows remove every row.
            if (clearDataParam == null || string.IsNullOrWhiteSpace(clearDataParam.ColumnName))
            {
                return "";
            }

            // A null value with "=" becomes an is null test; for example, column Age becomes where
            // "Age" is null.
            if (clearDataParam.Value == null && string.Equals(clearDataParam.Option, "="))
            {
                return $"where {QuoteFiledName(clearDataParam.ColumnName)} is null";
            }

            // The option was checked by ClearDataParam.IsValid and the value was turned into a SQL
            // literal by PushDatasetDataTypeHelper.ConvertValue in the controller.
            return $"where {QuoteFiledName(clearDataParam.ColumnName)} {(clearDataParam.Option)} {clearDataParam.Value}";
        }

        /// <summary>
        /// For example, "42" gives "table_42".
        /// </summary>
        public static string BuildTableName(string datasetId)
        {
            return "table_" + datasetId;
        }

        /// <summary>
        /// Wraps the name in double quotes and doubles any quote inside it, so a"b becomes "a""b";
        /// null becomes "".
        /// </summary>
        private static string QuoteFiledName(string filed)
        {
            return "\"" + filed?.Replace("\"", "\"\"") + "\"";
        }

        public static string BeginTransaction() => "start transaction;";

        public static string CommitTransaction() => "commit;";
    }
}
