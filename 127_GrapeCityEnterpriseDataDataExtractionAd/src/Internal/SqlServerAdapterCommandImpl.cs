using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Belrovan.Data.Extraction.Adapter.Base;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlReviser;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataSource.SqlServer;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.SqlServer.Internal
{
    /// <summary>
    /// Turns a simple select statement into T-SQL and loads the result into a SourceTable.
    /// </summary>
    public class SqlServerAdapterCommandImpl : AdapterCommandBase<SqlServerAdapterConnectionImpl>
    {
        public SqlServerAdapterCommandImpl() : base()
        {
        }

        public SqlServerAdapterCommandImpl(DbConnection connection) : base(connection)
        {
        }

        protected override DbCommand CreateInnerCommand() => new GcSqlCommand();

        private static string QuoteIdentifier(string unquotedIdentifier) => "[" + unquotedIdentifier?.Replace("]", "]]") + "]";

        private static string QuoteName(string schema, string table) => new SqlServerAdapterProviderInfo().FuncQuoteTableName(schema, table, null);

        private SqlServerAdapterConnectionImpl ParentConnection => this.DbConnection as SqlServerAdapterConnectionImpl;

        /// <summary>
        /// With no table scopes the statement is passed on with its own schema; with any scope,
        /// only scoped tables and columns can be reached.
        /// </summary>
        protected override SourceTable ExecutePrimitiveSql(SelectStatement select)
        {
            var table = (QualifiedTableName)select.TableOrSubquery;
            var columns = new List<string>();
            string from;
            if (ParentConnection.TableScopes == null || !ParentConnection.TableScopes.Any())
            {
                from = QuoteName(table.Database, table.Name);
                foreach (ColumnExpression colExp in select.Columns)
                {
                    if (colExp.ColumnName == "*")
                        columns.Add("*");
                    else if (colExp.IsExpression && colExp.SubExpressions[0] is LiteralValueExpression literal)
                        columns.Add(Literal(literal));
                    else
                        columns.Add(QuoteIdentifier(colExp.ColumnName));
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(table.Database))
                    throw new GcException(GcErrorCode.AdapterNotSupportDatabase);
                TableScope scope = ParentConnection.TableScopes.FirstOrDefault(ts => ts.TableIdentifier.Item2.Equals(table.Name, StringComparison.InvariantCultureIgnoreCase))
                    ?? throw new GcException(GcErrorCode.TableNameNotFoundInSchema).AddInfo("TableName", table.Name);
                from = QuoteName(scope.TableIdentifier.Item1, scope.TableIdentifier.Item2);
                foreach (ColumnExpression colExp in select.Columns)
                {
                    var alias = string.IsNullOrEmpty(colExp.Alias) ? colExp.ColumnName : colExp.Alias;
                    if (colExp.ColumnName == "*")
                        columns.AddRange(scope.ColumnIdentifiers.Select(QuoteIdentifier));
                    else if (colExp.IsExpression && colExp.SubExpressions[0] is LiteralValueExpression literal)
                        columns.Add(Literal(literal) + " as " + QuoteIdentifier(alias));
                    else
                    {
                        string colName = scope.ColumnIdentifiers.FirstOrDefault(col => col.Equals(colExp.ColumnName, StringComparison.InvariantCultureIgnoreCase))
                            ?? throw new GcException(GcErrorCode.ColumnNameNotFoundInSchema).AddInfo("ColumnName", colExp.ColumnName);
                        columns.Add(QuoteIdentifier(colName) + " as " + QuoteIdentifier(alias));
                    }
                }
            }

            var sql = "select " + (select.IsDistinct ? "distinct " : "") + string.Join(",", columns) + " from " + from;
            // T-SQL pages with OFFSET/FETCH, which needs an ORDER BY; offset is only written
            // together with a limit.
            if (select.Limit != null)
                sql += $" order by (select null) offset {select.Offset ?? 0} rows fetch next {select.Limit.Value} rows only";

            InnerCommand.CommandText = sql;
            using (DbDataReader reader = InnerCommand.ExecuteReader())
            {
                return SourceTable.LoadFromReader(reader, string.Empty, null);
            }
        }

        /// <summary>
        /// Numbers are written as they are; other literals become N'...' with quotes doubled.
        /// </summary>
        private static string Literal(LiteralValueExpression literal)
            => literal.ValueType == LiteralValueType.Number ? literal.Value : "N'" + literal.Value?.Replace("'", "''") + "'";
    }
}
