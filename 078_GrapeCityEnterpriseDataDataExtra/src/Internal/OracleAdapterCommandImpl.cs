/*
 * Turns a parsed single-table select into Oracle SQL over the mapped storage tables, runs it on an
 * inner GcOracleCommand and returns the rows as a SourceTable. ExecutePrimitiveSql picks one of
 * two builders. When the parent connection has table scopes, table and column names are checked
 * against them and star expands to the scoped columns; otherwise names go through the table name
 * mapping unchecked. Both builders apply DISTINCT and ROWNUM or OFFSET/FETCH limits. They then
 * hand the reader to WrapReaderToSourceTable, which retypes columns from a JSON schema definition
 * in the connection string.
 */
using Belrovan.Data.Extraction.Adapter.Base;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlReviser;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataSource.Oracle;
using Newtonsoft.Json;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Oracle.Internal
{
    public class OracleAdapterCommandImpl :
    AdapterCommandBase<OracleAdapterConnectionImpl>
{
    public OracleAdapterCommandImpl() { }

    public OracleAdapterCommandImpl
                (DbConnection connection) : base(connection)
    {
    }

    /// <summary>
    /// Every query this adapter runs goes through this GcOracleCommand.
    /// </summary>
    protected override DbCommand CreateInnerCommand() => new GcOracleCommand();
    /// <summary>
    /// Aliases are quoted by a static OracleCommandBuilder shared by all instances, so an alias
    /// such as Total is emitted in double quotes.
    /// </summary>
    private static string QuoteIdentifier(string unquotedIdentifier)
            => _commandBuilder.QuoteIdentifier(unquotedIdentifier);

    private static DbCommandBuilder _commandBuilder
                = new OracleCommandBuilder();
    /// <summary>
    /// This is null when the base connection is not an OracleAdapterConnectionImpl; both execute
    /// paths dereference it, so commands need that connection type.
    /// </summary>
    private OracleAdapterConnectionImpl ParentConnection => DbConnection as OracleAdapterConnectionImpl;
    protected override SourceTable ExecutePrimitiveSql(SelectStatement select)
    {
        // A non-empty scope list selects the validated path; a null or empty list selects the
        // schema-enabled path.
        if (!(ParentConnection.TableScopes is null) && ParentConnection.TableScopes.Any())
        {
            return ExecutePrimitiveSql_IgnoreSchema(select);
        }
        else
        {
            return ExecutePrimitiveSql_EnableSchema(select);
        }
    }
    private SourceTable ExecutePrimitiveSql_IgnoreSchema(SelectStatement select)
    {
        // Scoped queries resolve names only against the scopes, so a database qualifier on the
        // table is rejected.
        if (!string.IsNullOrEmpty(select.TableOrSubquery.Database))
            throw new GcException(GcErrorCode.AdapterNotSupportDatabase);
        // The table name is matched case-insensitively against the second part of each scope's
        // identifier. The first match wins, and no match raises TableNameNotFoundInSchema with the
        // name attached.
        var tableScope = ParentConnection.TableScopes.FirstOrDefault(ts => ts.TableIdentifier.Item2.Equals(select.TableOrSubquery.Name, StringComparison.InvariantCultureIgnoreCase)) ?? throw new GcException(GcErrorCode.TableNameNotFoundInSchema).AddInfo("TableName", select.TableOrSubquery.Name);
        // Table and column quoting uses the provider info attached to GcOracleConnection by
        // attribute.
        var providerInfo = typeof(GcOracleConnection).GetCustomAttribute<ProviderInfoAttributeAttribute>().ProviderInfo;
        // The scope's table name is translated through TableNamesMapping to the stored table name
        // before quoting; a name absent from the mapping makes the dictionary indexer throw.
        var tableFullName = providerInfo.FuncQuoteTableName.Invoke(null, ParentConnection.TableNamesMapping[tableScope.TableIdentifier.Item2], null);
        var columnNames = new List<string>();
        foreach (var colExp in select.Columns)
        {
            if (colExp.ColumnName == "*")
            {
                // Star becomes every scoped column, each qualified with the mapped table name and
                // given no alias.
                foreach (var columnNameC in tableScope.ColumnIdentifiers)
                {
                    // A null result from the quoting function is written as an empty string.
                    columnNames.Add(providerInfo.FuncQuoteTableName(ParentConnection.TableNamesMapping[tableScope.TableIdentifier.Item2], columnNameC, null) ?? "");
                }
            }
            else
            {
                // Only a literal in the first sub-expression is treated as a value; any other
                // column goes to the case-insensitive name lookup below.
                if (colExp.IsExpression && colExp.SubExpressions[0] is LiteralValueExpression expression)
                {
                    // When no alias is given, the column text itself becomes the alias.
                    var colAlias = string.IsNullOrEmpty(colExp.Alias) ? colExp.ColumnName : colExp.Alias;
                    // Numeric and binary literals are written as they are; every other
                    // literal becomes a quoted string with single quotes doubled, so O'Brien
                    // becomes 'O''Brien'.
                    if (expression.ValueType == LiteralValueType.Number || expression.ValueType == LiteralValueType.Blob)
                    {
                        columnNames.Add($"{expression.Value} as {QuoteIdentifier(colAlias)}");
                    }
                    else
                    {
                        columnNames.Add($"'{expression.Value?.Replace("'", "''")}' as {QuoteIdentifier(colAlias)}");
                    }
                }
                else
                {
                    // The lookup returns the scope's own spelling of the column, which is what
                    // gets quoted; a missing column raises ColumnNameNotFoundInSchema with its
                    // name.
                    var columnNameC = tableScope.ColumnIdentifiers.FirstOrDefault(col => col.Equals(colExp.ColumnName, StringComparison.InvariantCultureIgnoreCase)) ?? throw new GcException(GcErrorCode.ColumnNameNotFoundInSchema).AddInfo("ColumnName", colExp.ColumnName);
                    var colAlias = string.IsNullOrEmpty(colExp.Alias) ? colExp.ColumnName : colExp.Alias;
                    // Each real column is written as its table-qualified quoted name followed by
                    // as and the quoted alias, so rows come back under the caller's names.
                    columnNames.Add(providerInfo.FuncQuoteTableName(ParentConnection.TableNamesMapping[tableScope.TableIdentifier.Item2], columnNameC, null) + " as " + QuoteIdentifier(colAlias));
                    
                }
            }
        }
        var sqlString = $"select {string.Join(",", columnNames)} from {tableFullName}";
        if (select.IsDistinct)
        {
            // The statement is rebuilt from the same column list with DISTINCT added, rather than
            // patched.
            sqlString = $"select distinct {string.Join(",", columnNames)} from {tableFullName}";
        }
        // A limit without an offset uses ROWNUM, and a limit with an offset uses OFFSET/FETCH,
        // which SupportLimit allows only from server 12.1. An offset without a limit adds nothing.
        if (select.Limit != null && select.Offset == null)
        {
            if (select.IsDistinct)
            {
                // ROWNUM is applied before DISTINCT in the same query block, so the distinct query
                // is wrapped first. With a limit of 10 this gives select * from (select distinct
                // ...) WHERE ROWNUM <= 10.
                sqlString = $"select * from ({sqlString})";
            }
            sqlString += $@" WHERE ROWNUM <= {select.Limit.Value}";
        }
        else if (select.Limit != null && select.Offset != null)
        {
            // For example, offset 20 with limit 10 appends OFFSET 20 ROWS FETCH NEXT 10 ROWS ONLY.
            sqlString += $" OFFSET {select.Offset.Value} ROWS FETCH NEXT  {select.Limit.Value} ROWS ONLY";
        }

        InnerCommand.CommandText = sqlString;
        // The reader is disposed when this method returns, after the source table has been built
        // from it.
        using var reader = InnerCommand.ExecuteReader();
        // The requested table name, not the stored one, is passed, so the schema definition is
        // searched under the caller's name.
        return WrapReaderToSourceTable(reader, Connection.ConnectionString, select.TableOrSubquery.Name);
    }
        /// <summary>
        /// Loads the reader into a SourceTable, then applies the connection string's
        /// SchemaDefinition entry when one is present. Columns that the JSON definition types as
        /// bool or double are retyped, and their values are converted in place. With no entry, or
        /// an empty one, the table is returned exactly as loaded.
        /// </summary>
        public static SourceTable WrapReaderToSourceTable(DbDataReader reader, string ConnectionString, string tableName)
        {
            var sourceTable = SourceTable.LoadFromReader(reader, string.Empty, null);

            // A generic builder is used only to read the SchemaDefinition key, and its key lookup
            // ignores case.
            var cb = new DbConnectionStringBuilder();
            cb.ConnectionString = ConnectionString;
            var schemaDefinition = string.Empty;
            if (cb.TryGetValue("SchemaDefinition", out var definiton))
            {
                schemaDefinition = definiton.ToString();
            }
            if (string.IsNullOrEmpty(schemaDefinition))
            {
                return sourceTable;
            }
            var schema = JsonConvert.DeserializeObject<SchemaDefinition>(schemaDefinition);
            // The table is matched on its new name by upper-casing both sides; First throws when
            // the definition has no such table.
            var table = schema.Tables.First(r => r.NewTableName.ToUpper() == tableName.ToUpper());

            var boolColumnIndexes = new List<int>();
            var doubleColumnIndexes = new List<int>();
            // Columns are matched on the exact new column name, and bool is tested before double.
            // Their positions are recorded for the value pass below.
            sourceTable.Columns = sourceTable.Columns.Select((c, colIndex) =>
            {
                if (table.Columns.Any(tc => tc.NewColumnName == c.Item1 && tc.GetDataType().Item2.Equals(typeof(bool))))
                {
                    boolColumnIndexes.Add(colIndex);
                    return (c.Item1, typeof(bool));
                }
                else if (table.Columns.Any(tc => tc.NewColumnName == c.Item1 && tc.GetDataType().Item2.Equals(typeof(double))))
                {
                    doubleColumnIndexes.Add(colIndex);
                    return (c.Item1, typeof(double));
                }
                return (c.Item1, c.Item2);
            }).ToList();
            object columnValue = null;
            foreach (var row in sourceTable.Rows)
            {
                foreach (var index in boolColumnIndexes)
                {
                    columnValue = row[index];
                    var strValue = "";
                    if (columnValue != null && !columnValue.Equals(DBNull.Value))
                    {
                        strValue = columnValue.ToString();
                        // Only the exact text Y or True becomes true; any other value, such as N,
                        // 1 or yes, becomes false. Null and DBNull values are left untouched.
                        row[index] = strValue == "Y" || strValue == "True";
                    }
                }
                foreach (var index in doubleColumnIndexes)
                {
                    columnValue = row[index];
                    if (columnValue != null && !columnValue.Equals(DBNull.Value))
                    {
                        row[index] = Convert.ToDouble(row[index]);
                    }
                }
            }
            return sourceTable;
        }

        /// <summary>
        /// On this path names go through the mapping without scope checks, and star is passed
        /// through as written. Literals and columns get no alias, so the database names the result
        /// columns.
        /// </summary>
        private SourceTable ExecutePrimitiveSql_EnableSchema(SelectStatement select)
        {
            var providerInfo = typeof(GcOracleConnection).GetCustomAttribute<ProviderInfoAttributeAttribute>().ProviderInfo;
            // The requested table name must be a key in TableNamesMapping, or the indexer throws.
            var tableFullName = providerInfo.FuncQuoteTableName(null, ParentConnection.TableNamesMapping[select.TableOrSubquery.Name], null);
            var columnNames = new List<string>();
            foreach (var colExp in select.Columns)
            {
                if (colExp.ColumnName == "*")
                {
                    columnNames.Add("*");
                }
                else
                {
                    if (colExp.IsExpression && colExp.SubExpressions[0] is LiteralValueExpression expression)
                    {
                        if (expression.ValueType == LiteralValueType.Number || expression.ValueType == LiteralValueType.Blob)
                        {
                            columnNames.Add(expression.Value);
                        }
                        else
                        {
                            columnNames.Add($"'{expression.Value?.Replace("'", "''")}'");
                        }
                    }
                    else
                    {
                        // Each column is qualified with the mapped table name and quoted as given,
                        // with no check that it exists.
                        var columnName = providerInfo.FuncQuoteTableName(ParentConnection.TableNamesMapping[select.TableOrSubquery.Name], colExp.ColumnName, null);
                        columnNames.Add(columnName);
                    }
                }
            }

            var sqlString = $"select {string.Join(",", columnNames)} from {tableFullName}";
            if (select.IsDistinct)
            {
                sqlString = $"select distinct {string.Join(",", columnNames)} from {tableFullName}";
            }

            if (select.Limit != null && select.Offset == null)
            {
                if (select.IsDistinct)
                {
                    sqlString = $"select * from ({sqlString})";
                }
                sqlString += $" WHERE ROWNUM <= {select.Limit.Value}";
            }
            else if (select.Limit != null && select.Offset != null)
            {
                sqlString += $" OFFSET {select.Offset.Value} ROWS FETCH NEXT  {select.Limit.Value} ROWS ONLY";
            }
            InnerCommand.CommandText = sqlString;
            using var reader = InnerCommand.ExecuteReader();
            return WrapReaderToSourceTable(reader, Connection.ConnectionString, select.TableOrSubquery.Name);
        }
        protected override bool SupportLimit(int? limit, int? offset)
        {
            if (offset == null)
            {
                return true;
            }
            else
            {
                if (DbConnection.ServerVersion != null)
                {
                    var versions = DbConnection.ServerVersion.Split('.');
                    if (versions != null)
                    {
                        // A non-numeric part makes int.Parse throw, and a version without a dot
                        // makes versions[1] throw.
                        var major = int.Parse(versions[0]);
                        var minor = int.Parse(versions[1]);
                        if (major > 12 || (major == 12 && minor >= 1))
                            return true;
                    }
                }
                return false;
            }
        }
    }
}
