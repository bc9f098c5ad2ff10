/*
 * Resolves the table names used by a SQL statement into column metadata from the connection's
 * schema queries. A name is either a collection of the connection or a dotted name whose prefix is
 * a collection and whose remainder is a sub-table column of it. Names come from parsed SQL text or
 * a parsed statement, each is looked up on its own task, and the results are gathered into a
 * dictionary keyed by table name.
 */
using System;
using System.Data;
using StatementType = GrapeCity.Enterprise.Data.DataSource.Common.Expression.StatementType;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Data.Common;
using MongoDB.Bson;
using Serilog;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
    /// <summary>
    /// Metadata for one table: for a sub-table, ParentTableName is the owning collection and
    /// TablePath the Path of the sub-table column; GetTableInfo leaves both null for collections.
    /// </summary>
    internal class MongoDBTableInfo
    {
        public string TableName { get; set; }

        public bool IsSubTable { get; set; }

        public string ParentTableName { get; set; }

        public string TablePath { get; set; }

        /// <summary>
        /// Rows of the Columns schema for a collection, or of the SubColumns schema for a
        /// sub-table.
        /// </summary>
        public IEnumerable<DataRow> Columns { get; set; }
    }

    internal static class MongoDBTableManager
    {
        /// <summary>
        /// For SELECT gathers the main table, each joined table and, recursively, those of compound
        /// parts, de-duplicated case-insensitively so Orders and orders count once; UPDATE, INSERT
        /// and DELETE yield their single target, and other types throw UnsupportedStatement.
        /// </summary>
        private static IEnumerable<string> GetTableNames(ISQLStatement statement)
        {
            var tableNames = new List<string>();
            switch (statement.Type)
            {
                case StatementType.Select:
                    var statement1 = statement as SelectStatement;
                    tableNames.Add(statement1.TableOrSubquery.Name);
                    if (statement1.IsJoin)
                    {
                        tableNames.AddRange(statement1.JoinTables.Select(t => t.Table.Name));
                    }
                    if (statement1.IsCompound)
                    {
                        tableNames.AddRange(statement1.CompoundStatements.SelectMany(s => GetTableNames(s.Statement)));
                    }
                    tableNames = tableNames.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                    break;
                case StatementType.Update:
                    tableNames.Add((statement as UpdateStatement).Table.Name);
                    break;
                case StatementType.Insert:
                    tableNames.Add((statement as InsertStatement).Table.Name);
                    break;
                case StatementType.Delete:
                    tableNames.Add((statement as DeleteStatement).Table.Name);
                    break;
                default:
                    throw new GcException(GcErrorCode.UnsupportedStatement)
                        .AddInfo("StatementType", statement.Type.ToString());
            }

            return tableNames;
        }

        /// <summary>
        /// Here ParentTableName is empty and TablePath is the name itself, whereas GetTableInfo
        /// uses null for both; this is used only to read a parent's columns while resolving a
        /// sub-table.
        /// </summary>
        private static MongoDBTableInfo BuildMongoDBTableInfo(MongoDBConnectionImpl connection, string tablename)
        {
            var columns = connection.GetSchema("Columns", new string[] { tablename }).Select();
            return new MongoDBTableInfo
            {
                TableName = tablename,
                IsSubTable = false,
                ParentTableName = string.Empty,
                TablePath = tablename,
                Columns = columns.ToList()
            };
        }

        private static MongoDBTableInfo GetTableInfo(MongoDBConnectionImpl connection, string tableName)
        {
            MongoDBTableInfo tableInfo = null;
            // An exact collection name, matched case-insensitively, wins over any dotted reading,
            // and TableName keeps the caller's spelling.
            if (connection.CollectionNames.Contains(tableName, StringComparer.OrdinalIgnoreCase))
            {
                var columns = connection.GetSchema("Columns", new string[] { tableName }).Select();
                tableInfo = new MongoDBTableInfo
                {
                    TableName = tableName,
                    IsSubTable = false,
                    ParentTableName = null,
                    TablePath = null,
                    Columns = columns
                };
            }
            else
            {
                // For orders.items with a collection orders, the prefix "orders." matches and
                // subTableName becomes items; if several collections match, the first in
                // CollectionNames order is used.
                string parentTableName = connection.CollectionNames.FirstOrDefault(n => tableName.StartsWith(n + ".", StringComparison.OrdinalIgnoreCase));
                if (!string.IsNullOrEmpty(parentTableName))
                {
                    string subTableName = tableName.Substring(parentTableName.Length + 1);
                    // The remainder must name a column flagged IsSubTable in the parent's schema,
                    // and that column's Path selects which nested columns SubColumns returns.
                    DataRow subColumn = BuildMongoDBTableInfo(connection, parentTableName).Columns.FirstOrDefault(r => (bool)r["IsSubTable"] && subTableName.Equals(r["ColumnName"].ToString(), StringComparison.OrdinalIgnoreCase));
                    if (subColumn != null)
                    {
                        string tablePath = subColumn["Path"].ToString();
                        var columns = connection.GetSchema("SubColumns", new string[] { parentTableName, tablePath }).Select();
                        tableInfo = new MongoDBTableInfo
                        {
                            TableName = tableName,
                            IsSubTable = true,
                            ParentTableName = parentTableName,
                            TablePath = tablePath,
                            Columns = columns
                        };
                    }
                }
            }

            // A name resolved neither way throws TableDoesNotExist, so the method never returns
            // null.
            if (tableInfo == null)
            {
                throw new GcException(GcErrorCode.TableDoesNotExist)
                    .AddInfo("TableName", tableName);
            }

            return tableInfo;
        }

        private static IDictionary<string, MongoDBTableInfo> GetTableInfoes(MongoDBConnectionImpl connection, IEnumerable<string> tableNames)
        {
            // Each table resolves on its own thread-pool task against the same connection; WaitAll
            // blocks until all finish and rethrows any lookup failure wrapped in an
            // AggregateException.
            var tasks = tableNames.Select(t => Task.Run<MongoDBTableInfo>(() => GetTableInfo(connection, t))).ToArray();
            Task.WaitAll(tasks);

            // Keys use the default case-sensitive comparer with the statement's spelling; since
            // GetTableInfo throws rather than returning null, the filter drops nothing.
            return tasks.Where(t => t.Result != null).ToDictionary<Task<MongoDBTableInfo>, string, MongoDBTableInfo>(t => t.Result.TableName, t => t.Result);
        }

        public static IDictionary<string, MongoDBTableInfo> GetTableInfoes(MongoDBConnectionImpl connection, ISQLStatement statement)
        {
            var tableNames = GetTableNames(statement);
            return GetTableInfoes(connection, tableNames);
        }

        /// <summary>
        /// Parses the SQL text, then resolves its tables as for a parsed statement.
        /// </summary>
        public static IDictionary<string, MongoDBTableInfo> GetTableInfoes(MongoDBConnectionImpl connection, string sql)
        {
            var parser = new GcSqlParser(null);
            ISQLStatement statement = parser.Parse(sql);
            return GetTableInfoes(connection, statement);
        }
    }
}
