/*
 * Turns a parsed single-table select into SQL text for the stored table, runs it on the inner
 * command, and loads the reader into a SourceTable. ExecutePrimitiveSql picks the path. With no
 * table scopes on the parent connection, the requested name is mapped straight to a stored object.
 * Otherwise the table and its columns must be found in a scope, and "*" is expanded to the scope's
 * columns. Both paths build the same select/distinct/limit/offset text. WrapReaderToSourceTable
 * then retypes columns that a SchemaDefinition entry in the connection string declares as bool or
 * double.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlReviser;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataSource.DM;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Reflection;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.DM.Internal
{
    public class DMAdapterCommandImpl : Belrovan.Data.Extraction.Adapter.Base.AdapterCommandBase<DMAdapterConnectionImpl>
    {

        /// <summary>
        /// One static builder is shared by every instance; it is used only to quote the output
        /// column aliases.
        /// </summary>
        private static DbCommandBuilder _commandBuilder = new Dm.DmCommandBuilder();

        private static string QuoteIdentifier(string unquotedIdentifier) =>
            _commandBuilder.QuoteIdentifier(unquotedIdentifier);

        public DMAdapterCommandImpl()
        {
        }

        public DMAdapterCommandImpl(DbConnection connection) : base(connection)
        {
        }

        protected override DbCommand CreateInnerCommand()
        {
            return new GcDMCommand();
        }

        /// <summary>
        /// The as-cast yields null for any other connection type, and both execute paths
        /// dereference it without a check.
        /// </summary>
        private DMAdapterConnectionImpl ParentConnection => this.DbConnection as DMAdapterConnectionImpl;

        protected override SourceTable ExecutePrimitiveSql(SelectStatement select)
        {
            // A null or empty scope list selects the schema-enabled path; one or more scopes
            // select the scope-checked path.
            if (ParentConnection.TableScopes == null || !ParentConnection.TableScopes.Any())
            {
                return ExecutePrimitiveSql_EnableSchema(select);
            }

            return ExecutePrimitiveSql_IgnoreSchema(select);
        }

        private SourceTable ExecutePrimitiveSql_IgnoreSchema(SelectStatement select)
        {

            // Database-qualified names are refused because scope lookup below matches on the table
            // name alone.
            if (!string.IsNullOrEmpty(select.TableOrSubquery.Database))
            {
                throw new GcException(GcErrorCode.TargetDBNameNotSupported);
            }

            // Scopes are matched on the second element of TableIdentifier, ignoring case; if
            // several match, the first one wins.
            TableScope tableScope = ParentConnection.TableScopes.FirstOrDefault(
                ts => ts.TableIdentifier.Item2.Equals(
                    select.TableOrSubquery.Name,
                    StringComparison.InvariantCultureIgnoreCase));

            if (tableScope == null)
            {
                throw new GcException(GcErrorCode.TargetTableNotExist).
                    AddInfo("TableName", select.TableOrSubquery.Name);
            }

            // FuncQuoteTableName is called with a null first argument to quote a bare table name,
            // and with the table name first to quote a column qualified by that table.
            var providerInfo = typeof(GcDMConnection).GetCustomAttribute<ProviderInfoAttributeAttribute>().ProviderInfo;
            // The indexer throws KeyNotFoundException if the scope's table has no entry in the
            // mapping loaded from the parent connection.
            var targetTableName = providerInfo.FuncQuoteTableName(null, ParentConnection.TableNamesMapping[tableScope.TableIdentifier.Item2], null);
            List<string> columnStrings = new List<string>();
            foreach (var colExp in select.Columns)
            {
                if (colExp.ColumnName == "*")
                {
                    // "*" yields only the columns listed in the scope, each qualified by the
                    // stored table; a null quoting result is added as an empty entry.
                    foreach (var tablecol in tableScope.ColumnIdentifiers)
                    {
                        columnStrings.Add(providerInfo.FuncQuoteTableName(ParentConnection.TableNamesMapping[tableScope.TableIdentifier.Item2], tablecol, null) ?? "");
                    }
                }
                else
                {
                    if (colExp.IsExpression && colExp.SubExpressions[0] is LiteralValueExpression literalValue)
                    {
                        // Literal columns are aliased by their own alias, or by ColumnName when
                        // none is given.
                        var columnAlias = string.IsNullOrEmpty(colExp.Alias) ? colExp.ColumnName : colExp.Alias;
                        if (literalValue.ValueType == LiteralValueType.Number ||
                            literalValue.ValueType == LiteralValueType.Boolean ||
                            literalValue.ValueType == LiteralValueType.Null)
                        {
                            // Numbers, booleans and null are written unquoted, so literal 5 with
                            // alias n becomes "5 as" followed by the quoted n.
                            columnStrings.Add(literalValue.Value + " as " + QuoteIdentifier(columnAlias));
                        }
                        else
                        {
                            // Other literals become SQL strings with single quotes doubled, so
                            // O'Brien is written as 'O''Brien'.
                            columnStrings.Add("'" + literalValue.Value?.Replace("'", "''") + "' as " + QuoteIdentifier(columnAlias));
                        }
                    }
                    else
                    {
                        // The column must exist in the scope, ignoring case. The scope's spelling
                        // goes into the SQL, while the alias keeps the caller's spelling, so a
                        // request for "NAME" against scope column "Name" still returns a column
                        // called NAME.
                        var tableScopeCol = tableScope.ColumnIdentifiers.FirstOrDefault(col => col.Equals(colExp.ColumnName, StringComparison.InvariantCultureIgnoreCase));
                        if (tableScopeCol == null)
                        {
                            throw new GcException(GcErrorCode.TargetColumnNotExist).
                                AddInfo("ColumnName", colExp.ColumnName);
                        }
                        var columnAlias = string.IsNullOrEmpty(colExp.Alias) ? colExp.ColumnName : colExp.Alias;
                        columnStrings.Add(providerInfo.FuncQuoteTableName(ParentConnection.TableNamesMapping[tableScope.TableIdentifier.Item2], tableScopeCol, null)
                            + " as " + QuoteIdentifier(columnAlias));
                    }
                }
            }

            // For columns a and b from table T this gives "select" followed by the quoted a and b,
            // each with its alias, then "from" and the quoted T.
            var getDataSql = "select " + string.Join(",", columnStrings) + " from " + targetTableName;

            // The whole string is rebuilt with distinct from the same column list rather than
            // patched.
            if (select.IsDistinct)
            {
                getDataSql = "select distinct " + string.Join(",", columnStrings) + " from " + targetTableName;
            }

            // Offset is only appended inside the limit branch, so an offset with no limit is not
            // sent.
            if (select.Limit != null)
            {
                getDataSql = getDataSql + $" limit {select.Limit.Value}";
                if (select.Offset != null)
                {
                    getDataSql = getDataSql + $" offset {select.Offset.Value}";
                }
            }

            InnerCommand.CommandText = getDataSql;
            // The reader is disposed as soon as the wrapper returns, so the returned table must
            // not depend on it afterwards.
            using (var reader = InnerCommand.ExecuteReader())
            {
                // The requested name is passed, not the mapped one, because the schema definition
                // is matched on NewTableName.
                return DMAdapterCommandImpl.WrapReaderToSourceTable(reader, Connection.ConnectionString, select.TableOrSubquery.Name);
            }
        }


        public static SourceTable WrapReaderToSourceTable(DbDataReader reader, string ConnectionString, string tableName)
        {
            // Loads every row first; typing changes below are applied to this in-memory copy.
            var sourceTable = SourceTable.LoadFromReader(reader, string.Empty, null);

            // A generic connection-string builder is used only to read the SchemaDefinition key;
            // when it is missing or empty, the table is returned as loaded.
            DbConnectionStringBuilder dictionaryDbConnectionStringBuildert = new DbConnectionStringBuilder();
            dictionaryDbConnectionStringBuildert.ConnectionString = ConnectionString;
            var schemaDefinitionStr = string.Empty;
            if (dictionaryDbConnectionStringBuildert.TryGetValue("SchemaDefinition", out Object valueInDic))
            {
                schemaDefinitionStr = valueInDic.ToString();
            }

            if (string.IsNullOrEmpty(schemaDefinitionStr))
            {
                return sourceTable;
            }
            var schemaDefinition = JsonConvert.DeserializeObject<SchemaDefinition>(schemaDefinitionStr);

            // First throws InvalidOperationException when no table's NewTableName equals tableName
            // after upper-casing both.
            var table = schemaDefinition.Tables.First(r => r.NewTableName.ToUpper() == tableName.ToUpper());

            var boolColumnIndexes = new List<int>();
            var doubleColumnIndexes = new List<int>();
            // Column names must match NewColumnName exactly, with case. Bool is tested before
            // double. The positions are recorded so the row loop knows which cells to convert.
            sourceTable.Columns = sourceTable.Columns.Select((c, colIndex) =>
            {
                //通过columnType转换类型
                if (table.Columns.Any(tc => tc.NewColumnName == c.Item1 && tc.GetDataType().Item2.Equals(typeof(bool))))
                {
                    boolColumnIndexes.Add(colIndex);
                    return (c.Item1, typeof(bool));
                }
                else if (table.Columns.Any(tc => tc.NewColumnName == c.Item1 && tc.GetDataType().Item2.Equals(typeof(double))))
                {
                    doubleColumnIndexes.Add(colIndex);
                    return (c.Item1, typeof(Double));
                }
                return (c.Item1, c.Item2);
            }).ToList();

            object value = null;
            foreach (var row in sourceTable.Rows)
            {
                // A non-null bool cell becomes true only if its text is "1": 1 gives true, while 0
                // or "true" give false; null and DBNull stay as they are.
                foreach (var i in boolColumnIndexes)
                {
                    value = row[i];
                    string tmpResult = "";
                    if (value != null && value != DBNull.Value)
                    {
                        tmpResult = value.ToString();
                        row[i] = (tmpResult == "1");
                    }
                }

                foreach (var i in doubleColumnIndexes)
                {
                    value = row[i];
                    if (value != null && value != DBNull.Value)
                    {
                        row[i] = Convert.ToDouble(row[i]);
                    }
                }
            }
            return sourceTable;

        }

        /// <summary>
        /// Without scopes, the table is looked up in TableNamesMapping by the requested name and
        /// columns are not checked. "*" is passed through, and no aliases are added, so the result
        /// names come from the database.
        /// </summary>
        private SourceTable ExecutePrimitiveSql_EnableSchema(SelectStatement select)
        {
            var providerInfo = typeof(GcDMConnection).GetCustomAttribute<ProviderInfoAttributeAttribute>().ProviderInfo;
            var targetTableName = providerInfo.FuncQuoteTableName(null, ParentConnection.TableNamesMapping[select.TableOrSubquery.Name], null);
            List<string> columnStrings = new List<string>();
            foreach (var colExp in select.Columns)
            {
                if (colExp.ColumnName == "*")
                {
                    columnStrings.Add("*");
                }
                else
                {
                    if (colExp.IsExpression && colExp.SubExpressions[0] is LiteralValueExpression literalValue)
                    {
                        if (literalValue.ValueType == LiteralValueType.Number ||
                            literalValue.ValueType == LiteralValueType.Boolean ||
                            literalValue.ValueType == LiteralValueType.Null)
                        {
                            // The literal text is inserted as written, with no alias.
                            columnStrings.Add(literalValue.Value);
                        }
                        else
                        {
                            columnStrings.Add("'" + literalValue.Value?.Replace("'", "''") + "'");
                        }
                    }
                    else
                    {
                        // The column is qualified by the mapped table name using the caller's
                        // spelling of the column.
                        string quotedColumnName = providerInfo.FuncQuoteTableName(ParentConnection.TableNamesMapping[select.TableOrSubquery.Name], colExp.ColumnName, null);
                        columnStrings.Add(quotedColumnName);
                    }
                }
            }

            var getDataSql = "select " + string.Join(",", columnStrings) + " from " + targetTableName;

            if (select.IsDistinct)
            {
                getDataSql = "select distinct " + string.Join(",", columnStrings) + " from " + targetTableName;
            }

            if (select.Limit != null)
            {
                getDataSql = getDataSql + $" limit {select.Limit.Value}";
                if (select.Offset != null)
                {
                    getDataSql = getDataSql + $" offset {select.Offset.Value}";
                }
            }

            InnerCommand.CommandText = getDataSql;
            using (var reader = InnerCommand.ExecuteReader())
            {
                return DMAdapterCommandImpl.WrapReaderToSourceTable(reader, Connection.ConnectionString, select.TableOrSubquery.Name);
            }
        }
    }
}
