/*
 * Turns a parsed SelectStatement into PostgreSQL SQL text, runs it on an inner GcPostgresCommand
 * and loads the result into a SourceTable. ExecutePrimitiveSql chooses one of two builders
 * depending on whether the parent connection has table scopes. With scopes, the table and its
 * columns are resolved against the scope list and qualified by the scope's schema. Without scopes,
 * the statement's own database part and column names are used as given. Both builders handle '*',
 * literal columns and plain columns, then add distinct, limit and offset in the same way.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlReviser;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using GrapeCity.Enterprise.Data.DataSource.Postgres;
using GrapeCity.Enterprise.Data.DataSource.Postgres.Internal;
using Npgsql;
using Belrovan.Data.Extraction.Adapter.Base;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Postgres.Internal
{
	public class PostgresAdapterCommandImpl : AdapterCommandBase<PostgresAdapterConnectionImpl>
	{
		/// <summary>
		/// One builder, shared by every instance, quotes aliases in double quotes, so total becomes
		/// "total".
		/// </summary>
		private static DbCommandBuilder _commandBuilder = new NpgsqlCommandBuilder();

		public PostgresAdapterCommandImpl() : base()
		{
		}
		public PostgresAdapterCommandImpl(DbConnection connection) : base(connection)
		{
		}

		protected override DbCommand CreateInnerCommand() => new GcPostgresCommand();

		private static string QuoteIdentifier(string unquotedIdentifier) => _commandBuilder.QuoteIdentifier(unquotedIdentifier);
		
		/// <summary>
		/// Cast with as, so this is null unless the command's connection is a
		/// PostgresAdapterConnectionImpl. ExecutePrimitiveSql dereferences it at once, which makes
		/// that connection type a precondition.
		/// </summary>
		private PostgresAdapterConnectionImpl ParentConnection
		{
			get { return this.DbConnection as PostgresAdapterConnectionImpl; }
		}

		protected override SourceTable ExecutePrimitiveSql(SelectStatement select)
		{
			// A null or empty scope list means the statement's own schema and names are used.
			if (ParentConnection.TableScopes == null || !ParentConnection.TableScopes.Any())
				return ExecutePrimitiveSql_EnableSchema(select);

			return ExecutePrimitiveSql_IgnoreSchema(select);
		}

		private SourceTable ExecutePrimitiveSql_IgnoreSchema(SelectStatement select)
		{
			if (!string.IsNullOrEmpty(select.TableOrSubquery.Database))
				// In most situations of 'IgnoreSchema', database should not be specified!
				throw new GcException(GcErrorCode.PostgresAdapter_SchemaMissingInExtractConnection);

			// The table name is compared case-insensitively with Item2 of each scope. If two
			// scopes share a table name in different schemas, the first one listed wins.
			TableScope s =
				ParentConnection.TableScopes.FirstOrDefault(
					ts => ts.TableIdentifier.Item2.Equals(select.TableOrSubquery.Name,
						StringComparison.InvariantCultureIgnoreCase));
			if (s == null)
				throw new GcException(GcErrorCode.PostgresAdapter_TableNotFound).AddInfo("TableName",
                        select.TableOrSubquery.Name);

			var p = new PostgresProviderInfo();
			// Item1 is passed as the qualifier and Item2 as the name, so the query targets the
			// scope's schema rather than anything in the statement.
			string tableQualifiedName = p.FuncQuoteTableName(s.TableIdentifier.Item1, s.TableIdentifier.Item2, null);

			var columns = new List<string>();
			foreach (ColumnExpression colExp in select.Columns)
			{
				LiteralValueExpression literalS;
				// '*' is expanded to the scope's listed columns, so only those columns are read
				// even if the table has more.
				if (colExp.ColumnName == "*")
				{
					// Select schema's all columns
					foreach (string colName in s.ColumnIdentifiers)
					{
						columns.Add(p.FuncQuoteTableName(s.TableIdentifier.Item2, colName, null) ?? "");
					}
				}
				else if (colExp.IsExpression && (literalS = colExp.SubExpressions[0] as LiteralValueExpression) != null)
				{
					// `select 'Literal' as columnAlias`
					string columnNameAlias = string.IsNullOrEmpty(colExp.Alias) ? colExp.ColumnName : colExp.Alias;
					if (literalS.ValueType == LiteralValueType.Number)
					{
						columns.Add(literalS.Value + " as " + QuoteIdentifier(columnNameAlias));

					}
					else
					{
						// Non-number literals are wrapped in text('...') with each single quote
						// doubled, so O'Brien becomes text('O''Brien').
						columns.Add("text('" + literalS.Value?.Replace("'", "''") + "') as " + QuoteIdentifier(columnNameAlias));
					}
				}
				else
				{
					// Select schema referenced column
					string colName = s.ColumnIdentifiers.FirstOrDefault(col => col.Equals(colExp.ColumnName, StringComparison.InvariantCultureIgnoreCase));
					// The lookup returns the scope's spelling of the column, while the alias keeps
					// the caller's. A request for NAME against scope column name therefore selects
					// name as "NAME".
					if (colName == null)
						throw new GcException(GcErrorCode.PostgresAdapater_ColumnNotFoundInTable).AddInfo("ColumnName",
								colExp.ColumnName);

					var columnAlias = string.IsNullOrEmpty(colExp.Alias) ? colExp.ColumnName : colExp.Alias;
					columns.Add(p.FuncQuoteTableName(s.TableIdentifier.Item2, colName, null) + " as " + QuoteIdentifier(columnAlias));
				}
			}


			// When IsDistinct is set, the statement is rebuilt with select distinct, reusing the
			// same column list and table.
			var sqlStat = "select " + string.Join(",", columns) + " from " + (tableQualifiedName);
			if (select.IsDistinct)
			{
				sqlStat = "select distinct " + string.Join(",", columns) + " from " + (tableQualifiedName);
			}
			// Offset is appended only inside the limit branch, so it takes effect only together
			// with a limit.
			if (select.Limit != null)
			{
				sqlStat += $" limit {select.Limit.Value}";
				if (select.Offset != null)
					sqlStat += $" offset {select.Offset.Value}";
			}

			InnerCommand.CommandText = sqlStat;
			// The reader is disposed at the end of the using block, so LoadFromReader must take
			// what it needs before it returns.
			using (DbDataReader dr = InnerCommand.ExecuteReader())
			{
				return SourceTable.LoadFromReader(dr,
					string.Empty,
					null);
			}
		}

		private SourceTable ExecutePrimitiveSql_EnableSchema(SelectStatement select)
		{
			var p = new PostgresProviderInfo();
			// The statement's Database part becomes the qualifier. With no scopes, nothing checks
			// it against a list.
			string tableQualifiedName = p.FuncQuoteTableName(select.TableOrSubquery.Database,
                select.TableOrSubquery.Name, null);

			var columns = new List<string>();
			foreach (ColumnExpression colExp in select.Columns)
			{
				LiteralValueExpression literalS;
				if (colExp.ColumnName == "*")
				{
					// '*' passes through unchanged, so the server decides the column set.
					columns.Add("*");
				}
				else if (colExp.IsExpression && (literalS = colExp.SubExpressions[0] as LiteralValueExpression) != null)
				{
					if (literalS.ValueType == LiteralValueType.Number)
					{
						// These literal columns have no alias, so PostgreSQL names them itself,
						// for example ?column? for a number and text for the text(...) call.
						columns.Add(literalS.Value);
					}
					else
					{
						columns.Add("text('" + literalS.Value?.Replace("'", "''") + "')");
					}
				}
				else
				{
					// The column is qualified by the statement's table name through the same
					// quoting helper. Whether it exists is not checked until the server runs the
					// query.
					string columnName = p.FuncQuoteTableName(select.TableOrSubquery.Name, colExp.ColumnName, null);

					columns.Add(columnName);
				}
			}
			var sqlStat = "select " + string.Join(",", columns) + " from " + (tableQualifiedName);
			if (select.IsDistinct)
			{
				sqlStat = "select distinct " + string.Join(",", columns) + " from " + (tableQualifiedName);
			}
			if (select.Limit != null)
			{
				sqlStat += $" limit {select.Limit.Value}";
				if (select.Offset != null)
					sqlStat += $" offset {select.Offset.Value}";
			}
			InnerCommand.CommandText = sqlStat;
			using (DbDataReader dr = InnerCommand.ExecuteReader())
			{
				return SourceTable.LoadFromReader(dr,
					string.Empty,
					null);
			}
		}
	}
}
