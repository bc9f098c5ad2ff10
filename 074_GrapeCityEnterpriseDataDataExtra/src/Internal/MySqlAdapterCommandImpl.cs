/*
 * Turns a parsed single-table SelectStatement into MySQL select text, runs it on a GcMySqlCommand
 * and loads the rows into a SourceTable. The parent MySqlAdapterConnectionImpl decides the path.
 * With no table scopes, the named database and table are queried directly. Otherwise the table and
 * columns are checked against the scopes and redirected to the cache table found through the
 * connection's TableNamesMapping. String literals become @literalN parameters on the same inner
 * command, while number and null literals are written inline.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlReviser;
using GrapeCity.Enterprise.Data.DataSource.MySql;
using GrapeCity.Enterprise.Data.DataSource.MySql.Internal;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Belrovan.Data.Extraction.Adapter.Base;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.MySql.Internal
{
    public class MysqlAdapterCommandImpl : AdapterCommandBase<MysqlAdapterCommandImpl>
	{
		public MysqlAdapterCommandImpl() { }
		public MysqlAdapterCommandImpl(DbConnection connection) {  }

		protected override DbCommand CreateInnerCommand() => new GcMySqlCommand();

		/// <summary>
		/// One static builder serves every instance and is used only to backtick-quote aliases.
		/// </summary>
		private static MySqlConnector.MySqlCommandBuilder _commandBuilder = new MySqlConnector.MySqlCommandBuilder();
		private static string QuoteIdentifier(string unquotedIdentifier) => _commandBuilder.QuoteIdentifier(unquotedIdentifier);

		private MySqlAdapterConnectionImpl ParentConnection => this.DbConnection as MySqlAdapterConnectionImpl;

		private string AddLiteralParameter(string value)
		{
			var parameter = this.InnerCommand.CreateParameter();
			parameter.ParameterName = "@literal" + this.InnerCommand.Parameters.Count;
			parameter.Value = value;
			this.InnerCommand.Parameters.Add(parameter);
			return parameter.ParameterName;
		}

		protected override SourceTable ExecutePrimitiveSql(SelectStatement select)
        {
			// A null or empty scope list means direct access; any scope at all sends every query
			// through the cache mapping.
			if (ParentConnection.TableScopes == null||!ParentConnection.TableScopes.Any())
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
			// On this path a query may name a table only; a database qualifier is rejected.
			if(!string.IsNullOrEmpty(select.TableOrSubquery.Database))
            {
				throw new GcException(PrivateErrorCode.DatabaseInPathNotSuppoted);
            }
			// The scope is matched on its table identifier's second item, ignoring case, but the
			// later TableNamesMapping lookup uses that item's exact spelling as the key.
			var tableScope = ParentConnection.TableScopes.FirstOrDefault(ts => ts.TableIdentifier.Item2.Equals(select.TableOrSubquery.Name, StringComparison.InvariantCultureIgnoreCase));
			if(tableScope == null)
            {
				throw new GcException(PrivateErrorCode.TableNafInCacheDatabase).AddInfo("TableName", select.TableOrSubquery.Name);
			}
			var providerInfo = new GrapeCity.Enterprise.Data.DataSource.MySql.Internal.MySqlProviderInfo();
			var fromTable = providerInfo.FuncQuoteTableName(null, ParentConnection.TableNamesMapping[tableScope.TableIdentifier.Item2],null);
			var columns = new List<string>();
			foreach (var colExp in select.Columns)
            {
				if (colExp.ColumnName == "*")
				{
					// A star expands into every scope column, each qualified by the cache table
					// name.
					foreach (var col in tableScope.ColumnIdentifiers)
					{
						columns.Add(providerInfo.FuncQuoteTableName(ParentConnection.TableNamesMapping[tableScope.TableIdentifier.Item2],col,null));
					}
				}
				else
				{
					if (colExp.IsExpression)
					{
						var v = colExp.SubExpressions[0] as LiteralValueExpression;
						if (v != null)
						{
							var alias = string.IsNullOrEmpty(colExp.Alias) ? colExp.ColumnName : colExp.Alias;
							if (v.ValueType == LiteralValueType.Number || v.ValueType == LiteralValueType.Null)
							{
								columns.Add(v.Value + " as " + QuoteIdentifier(alias));
							}
							else
							{
								columns.Add(AddLiteralParameter(v.Value) + " as " + QuoteIdentifier(alias));
							}
							continue;
						}
					}
					// Requested names must appear in the scope's column list, compared ignoring
					// case. The cached spelling goes into the SQL and the alias, or else the
					// requested name, goes into the as clause. So asking for Price when the scope
					// holds price reads the cache column price and returns it as Price.
					var columnInCache = tableScope.ColumnIdentifiers.FirstOrDefault(col => col.Equals(colExp.ColumnName, StringComparison.InvariantCultureIgnoreCase));
					if(columnInCache == null)
                    {
						throw new GcException(PrivateErrorCode.ColumnIdentifierNotFound).AddInfo("ColumnName", colExp.ColumnName);
                    }
					var columnName = providerInfo.FuncQuoteTableName(ParentConnection.TableNamesMapping[tableScope.TableIdentifier.Item2], columnInCache, null);
					var alias1 = string.IsNullOrEmpty(colExp.Alias) ? colExp.ColumnName : colExp.Alias;
					columns.Add(columnName + " as " + QuoteIdentifier(alias1));
				}
				
			}
			var sql = @"select " + string.Join(",", columns) + " from " + fromTable;
			if (select.IsDistinct)
			{
				sql = @"select distinct " + string.Join(",", columns) + " from " + fromTable;
			}
			// Offset is emitted only together with a limit: Limit 10 and Offset 20 add " limit 10
			// offset 20", while an offset alone is dropped.
			if (select.Limit != null)
			{
				sql += $" limit {select.Limit.Value}";
				if (select.Offset != null)
					sql += $" offset {select.Offset.Value}";
			}
			this.InnerCommand.CommandText = sql;
			using (DbDataReader reader = this.InnerCommand.ExecuteReader())
			{
				return SourceTable.LoadFromReader(reader, string.Empty, null);
			}
		}

		/// <summary>
		/// On the direct path the table is quoted with its database and a star passes through as
		/// is. Literals get no alias, and other columns are only qualified by table name, with no
		/// check against any column list and no alias.
		/// </summary>
		private SourceTable ExecutePrimitiveSql_EnableSchema(SelectStatement select)
        {
			var providerInfo = new GrapeCity.Enterprise.Data.DataSource.MySql.Internal.MySqlProviderInfo();
			var fromTable =  providerInfo.FuncQuoteTableName(select.TableOrSubquery.Database, select.TableOrSubquery.Name,null);
			var columns = new List<string>();
			foreach(var colExp in select.Columns)
			{
				if (colExp.ColumnName == "*")
				{
					columns.Add("*");
				}
				else
				{
					if (colExp.IsExpression)
					{
						var v = colExp.SubExpressions[0] as LiteralValueExpression;
						if (v != null)
						{
							if (v.ValueType == LiteralValueType.Number || v.ValueType == LiteralValueType.Null)
							{
								columns.Add(v.Value);
							}
							else
							{
								columns.Add(AddLiteralParameter(v.Value));
							}
							continue;
						}
					}
					var columnName = providerInfo.FuncQuoteTableName(select.TableOrSubquery.Name, colExp.ColumnName, null);
					columns.Add(columnName);
				}
			}
			var sql = @"select " + string.Join(",", columns) + " from " + fromTable;
			if (select.IsDistinct)
			{
				sql = @"select distinct " + string.Join(",", columns) + " from " + fromTable;
			}
			if(select.Limit != null)
            {
				sql += $" limit {select.Limit.Value}";
                if (select.Offset!=null)
					sql += $" offset {select.Offset.Value}";
			}
			this.InnerCommand.CommandText = sql;
			using (DbDataReader reader = this.InnerCommand.ExecuteReader())
			{
				return SourceTable.LoadFromReader(reader, string.Empty, null);
			}
		}
	}
}
