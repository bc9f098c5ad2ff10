/*
 * Turns a parsed SelectStatement into Kingbase SQL text, runs it through an inner KdbndpCommand,
 * and loads the rows into a SourceTable. ExecutePrimitiveSql picks one of two builders from the
 * owning connection's TableScopes. With no scopes, the statement's schema, table and column names
 * are quoted as written and the server checks them. With scopes, table and column names are first
 * resolved against the scope list, and unknown names raise GcException. Both builders share the
 * quoting and escaping helpers at the end and add DISTINCT, LIMIT and OFFSET the same way.
 */
using System.Data.Common;
using Belrovan.Data.Extraction.Adapter.Base;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlReviser;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using Kdbndp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase.Internal
{
    public class KingbaseAdapterCommandImpl : AdapterCommandBase<KingbaseAdapterConnectionImpl>
    {
        /// <summary>
        /// Shared by all instances and used only to quote column aliases.
        /// </summary>
        private static DbCommandBuilder _commandBuilder = new KdbndpCommandBuilder();
        public KingbaseAdapterCommandImpl():base()
        {
        }

        public KingbaseAdapterCommandImpl(DbConnection connection):base(connection)
        {
        }

        protected override DbCommand CreateInnerCommand()
        {
            return new KdbndpCommand();
        }

        private static string QuoteIdentifier(string unquotedIdentifier)
            => _commandBuilder.QuoteIdentifier(unquotedIdentifier);

        /// <summary>
        /// The owning connection, read through the base DbConnection; its TableScopes choose the
        /// SQL builder.
        /// </summary>
        private KingbaseAdapterConnectionImpl ParentConnection => this.DbConnection as KingbaseAdapterConnectionImpl;

        protected override SourceTable ExecutePrimitiveSql(SelectStatement select)
        {
            // A null or empty scope list selects the builder that relies on the statement's own
            // schema and names.
            if (ParentConnection.TableScopes == null || !ParentConnection.TableScopes.Any())
            {
                return ExecutePrimitiveSql_EnableSchema(select);
            }
            else
            {
                return ExecutePrimitiveSql_IgnoreSchema(select);
            }
        }

        private SourceTable ExecutePrimitiveSql_IgnoreSchema(SelectStatement select)
        {
            // Scoped tables are looked up by name only, so a database qualifier in the statement
            // is rejected.
            if (!string.IsNullOrEmpty(select.TableOrSubquery.Database))
            {
                throw new GcException(GcErrorCode.UnknownDatabaseName);
            }

            // The first scope whose table name matches case-insensitively wins; Item1 is the
            // schema and Item2 the table name. For example, a statement naming ORDERS matches a
            // scope of ("public", "orders") and gives the FROM clause "public"."orders".
            var ts = ParentConnection.TableScopes
                .FirstOrDefault(ts =>
                    ts.TableIdentifier.Item2.Equals(select.TableOrSubquery.Name,
                        StringComparison.InvariantCultureIgnoreCase));
            if (ts == null)
            {
                throw new GcException(GcErrorCode.UnknownTableName)
                    .AddInfo("TableName", select.TableOrSubquery.Name);
            }

            var fromClause = FuncQuoteTableName(ts.TableIdentifier.Item1, ts.TableIdentifier.Item2);
            List<string> selectItems = new List<string>();
            foreach (var colExp in select.Columns)
            {
                // case: *
                if (colExp.ColumnName == "*")
                {
                    // A star expands into every scoped column, qualified by the table name and
                    // given no alias, so columns outside the scope are never selected.
                    foreach (var column in ts.ColumnIdentifiers)
                    {
                        selectItems.Add(FuncQuoteTableName(ts.TableIdentifier.Item2, column) ?? "");
                    }
                }
                // case: literal expression
                else if (colExp.IsExpression && colExp.SubExpressions[0] is LiteralValueExpression subExp)
                {
                    // A literal without an alias is aliased by its ColumnName text.
                    var alias = string.IsNullOrEmpty(colExp.Alias) ? colExp.ColumnName : colExp.Alias;
                    // 这三种类型，支持使用as:
                    if (subExp.ValueType == LiteralValueType.Null ||
                        subExp.ValueType == LiteralValueType.Number ||
                        subExp.ValueType == LiteralValueType.Boolean)
                    {
                        selectItems.Add(subExp.Value + " as " + QuoteIdentifier(alias));
                    }
                    // 其余类型不支持，转化为如下格式：
                    // text('581')
                    else
                    {
                        // Other literal types are wrapped as text('...') with embedded single
                        // quotes doubled, so a value of it's becomes text('it''s').
                        selectItems.Add("text('" + EscapeSingleQuotationMark(subExp.Value) + "') as " + QuoteIdentifier(alias));
                    }
                }
                else // case: column of the table
                {
                    // The matched column keeps the casing stored in the scope, while the alias
                    // keeps the caller's spelling: ID against a stored id gives "orders"."id" as
                    // the quoted alias ID.
                    var column = ts.ColumnIdentifiers.FirstOrDefault(col =>
                        col.Equals(colExp.ColumnName, StringComparison.InvariantCultureIgnoreCase));
                    if (column == null)
                    {
                        throw new GcException(GcErrorCode.UnknownColumnName)
                            .AddInfo("ColumnName", colExp.ColumnName);
                    }

                    var alias = string.IsNullOrEmpty(colExp.Alias) ? colExp.ColumnName : colExp.Alias;
                    selectItems.Add(FuncQuoteTableName(ts.TableIdentifier.Item2, column) + " as " + QuoteIdentifier(alias));
                }
            }

            string sql = $"select {String.Join(",", selectItems)} from " + fromClause;
            if (select.IsDistinct)
            {
                sql = $"select distinct {String.Join(",", selectItems)} from " + fromClause;
            }
            // OFFSET is added only inside the LIMIT branch, so an offset without a limit is not
            // sent.
            if (select.Limit.HasValue)
            {
                sql += $" limit {select.Limit.Value}";

                if (select.Offset.HasValue)
                {
                    sql += $" offset {select.Offset.Value}";
                }
            }

            this.InnerCommand.CommandText = sql;

            // The result is loaded inside the using block, before the reader is disposed.
            using (var reader = this.InnerCommand.ExecuteReader())
            {
                var content = SourceTable.LoadFromReader(reader, string.Empty, null);
                return content;
            }
        }
        /// <summary>
        /// Builds SQL straight from the statement: Database becomes the schema qualifier, a star
        /// passes through unchanged, and unknown columns are left for the server to reject.
        /// </summary>
        private SourceTable ExecutePrimitiveSql_EnableSchema(SelectStatement select)
        {
            // An empty Database gives an unqualified table, for example "orders" instead of
            // "public"."orders".
            var fromClause = FuncQuoteTableName(select.TableOrSubquery.Database,
                select.TableOrSubquery.Name);
            List<string> subItems = new List<string>();
            foreach (var colExp in select.Columns)
            {
                // case: *, select all column from table, select *
                if (colExp.ColumnName == "*")
                {
                    subItems.Add("*");
                }
                // case: literal expression, select 'dsfds'
                else if (colExp.IsExpression && colExp.SubExpressions[0] is LiteralValueExpression subExp)
                {
                    // 这三种类型，直接使用字面值:
                    if (subExp.ValueType == LiteralValueType.Null ||
                        subExp.ValueType == LiteralValueType.Number ||
                        subExp.ValueType == LiteralValueType.Boolean)
                    {
                        // Literals get no as clause in this builder, even when the statement gave
                        // an alias.
                        subItems.Add(subExp.Value);
                    }
                    // 其余类型不支持，转化为如下格式：
                    // text('581')
                    else
                    {
                        subItems.Add("text('" + EscapeSingleQuotationMark(subExp.Value) + "')");
                    }
                }
                else // case: non-exists column, other cases
                {
                    // non exist column, kb will raise an exception
                    var columnName = FuncQuoteTableName(select.TableOrSubquery.Name, colExp.ColumnName);
                    // Columns are qualified by the table name only, never by the schema.
                    subItems.Add(columnName);
                }
            }

            string sql = $"select {String.Join(",", subItems)} from " + fromClause;
            if (select.IsDistinct)
            {
                sql = $"select distinct {String.Join(",", subItems)} from " + fromClause;
            }
            // Same LIMIT and OFFSET rule as the scoped builder.
            if (select.Limit.HasValue)
            {
                sql += $" limit {select.Limit.Value}";

                if (select.Offset.HasValue)
                {
                    sql += $" offset {select.Offset.Value}";
                }
            }

            this.InnerCommand.CommandText = sql;

            using (var reader = this.InnerCommand.ExecuteReader())
            {
                var content = SourceTable.LoadFromReader(reader, string.Empty, null);
                return content;
            }
        }

        /// <summary>
        /// Puts an optional schema and a name in double quotes after doubling any embedded double
        /// quotes: ("public", "orders") gives "public"."orders", and (null, a"b) gives "a""b". Both
        /// builders also use it to qualify a column by its table name.
        /// </summary>
        private string FuncQuoteTableName(string schemaName, string tableName)
        {

            var fmts = new string[] {"\"{0}\".\"{1}\"", "\"{0}\""};
            if (string.IsNullOrEmpty(schemaName))
            {
                return string.Format(fmts[1], EscapeQuotationMark(tableName));
            }

            return string.Format(fmts[0], EscapeQuotationMark(schemaName), EscapeQuotationMark(tableName));
        }

        private string EscapeQuotationMark(string str)
        {
            // Returns null for null input.
            return str?.Replace("\"", "\"\"");
        }

        private static string EscapeSingleQuotationMark(string str)
        {
            return str?.Replace("'", "''");
        }
    }
}
