using System.Collections.Generic;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Servicing
{
    /// <summary>
    /// Builds the MonetDB scripts of the get-data and reload pipelines. Names are quoted with their
    /// double quotes doubled and literals with their single quotes doubled, since the scripts go to
    /// the cluster as text.
    /// </summary>
    internal class MonetDbSqlBuilder
    {
        /// <summary>
        /// The row id column, filled from the "__id" file that leads every file list.
        /// </summary>
        public const string RowIdColumn = "_id";

        public const string DataStatisticsTable = "$$DataStatistics";

        public string CreateSchema(string schemaName)
        {
            return $"create schema if not exists {Quote(schemaName)};";
        }

        public string CreateTable(string schemaName, string tableName, IEnumerable<(string name, DbColumnLogicalDataType type)> columns)
        {
            var sql = new StringBuilder();
            sql.Append($"create table {Quote(schemaName)}.{Quote(tableName)}(");
            sql.Append(string.Join(", ", new[] { $"{Quote(RowIdColumn)} bigint" }
                .Concat(columns.Select(c => $"{Quote(c.name)} {ToMonetDbType(c.type)}"))));
            sql.Append(");");
            return sql.ToString();
        }

        /// <summary>
        /// The files are the row id file followed by one file per column, in table column order.
        /// </summary>
        public string CopyBinaryFilesIntoTable(string schemaName, string tableName, string[] filePaths, bool onClient = false)
        {
            var sql = new StringBuilder();
            sql.Append($"copy binary into {Quote(schemaName)}.{Quote(tableName)} from (");
            sql.Append(string.Join(", ", filePaths.Select(f => Literal(f.Replace("\\", "\\\\")))));
            sql.Append(")");
            if (onClient)
            {
                sql.Append(" on client");
            }
            sql.Append(";");
            return sql.ToString();
        }

        public string CreateStatisticsSql(string schemaName, string tableName)
        {
            return $"analyze {Quote(schemaName)}.{Quote(tableName)};";
        }

        public string CreateDataStatisticsTable(string schemaName)
        {
            return $"create table if not exists {Quote(schemaName)}.{Quote(DataStatisticsTable)}(EntityId varchar(1024), PreviousBoundaryValues text, InsertedRows bigint);";
        }

        public string UpsertDataStatisticsRecord(string schemaName, string entityId, string boundaryValues, int insertedRows)
        {
            var table = $"{Quote(schemaName)}.{Quote(DataStatisticsTable)}";
            return $"delete from {table} where EntityId = {Literal(entityId)};" +
                   $"insert into {table}(EntityId, PreviousBoundaryValues, InsertedRows) values ({Literal(entityId)}, {Literal(boundaryValues)}, {insertedRows});";
        }

        public string DropTableIfExist(string schemaName, string tableName)
        {
            return $"drop table if exists {Quote(schemaName)}.{Quote(tableName)} cascade;";
        }

        public string RenameTable(string schemaName, string oldTableName, string newTableName)
        {
            return $"alter table {Quote(schemaName)}.{Quote(oldTableName)} rename to {Quote(newTableName)};";
        }

        public string BeginTransaction() => "start transaction;";

        public string CommitTransaction() => "commit;";

        /// <summary>
        /// Column types matching what the column writers put in the binary files.
        /// </summary>
        private static string ToMonetDbType(DbColumnLogicalDataType type)
        {
            switch (type)
            {
                case DbColumnLogicalDataType.Number:
                    return "double";
                case DbColumnLogicalDataType.DateTime:
                    return "timestamp";
                case DbColumnLogicalDataType.Date:
                    return "date";
                case DbColumnLogicalDataType.Boolean:
                    return "boolean";
                case DbColumnLogicalDataType.GUID:
                    return "varchar(36)";
                default:
                    return "text";
            }
        }

        private static string Quote(string name) => "\"" + name?.Replace("\"", "\"\"") + "\"";

        private static string Literal(string value) => value == null ? "null" : "'" + value.Replace("'", "''") + "'";
    }
}
