/*
 * Builds SQL Server FROM-clause fragments that sample rows, and reads a table's row count from the
 * system catalogs. Both methods choose their SQL by the server version string. Views and the
 * "unknown" or "MSSQL2000" versions get a TOP subquery. The 2005 through 2012 versions get
 * TABLESAMPLE. Row counts come from bound schema and table parameters, and only the first value of
 * the first row is read.
 */
using System;
using System.Data;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;

namespace GrapeCity.DataModel.DataProviders.MSSQL
{
	internal class MsSqlStatisticsProvider : StatisticsProvider
	{
		public MsSqlStatisticsProvider(SyntaxProvider syntaxProvider) : base(syntaxProvider)
		{
		}

		/// <summary>
		/// Views return before the version switch. For tables, any version string other than the
		/// listed cases, including null, reaches the default branch and throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public override string GetSampleFormat(
			string serverVersion, string tableName, string tableAlias, TableType tableType, int rowCount)
		{
			// 視点の場合は SELECT でサンプルを取得
			if (tableType == TableType.View)
				return $"(SELECT TOP {rowCount} * FROM {tableName} WITH(NOLOCK)) {tableAlias}";

			// SQL Server のバージョンごとに異なる
			// https://docs.microsoft.com/ja-jp/sql/t-sql/queries/from-transact-sql?view=sql-server-2017#using-tablesample-to-return-a-sample-of-the-data

			switch (serverVersion)
			{
				case "unknown":
				case "MSSQL2000":
					// SQL Serverのバージョンが判別できない or SQL Server 2000 の場合は従来通りの取得方法を使う
					return $"(SELECT TOP {rowCount} * FROM {tableName} WITH(NOLOCK)) {tableAlias}";
				case "MSSQL2005": // SQL Server 2005 以降は新しいサンプリング方式を使用
				case "MSSQL2008":
				case "MSSQL2012":
					// パフォーマンスが同じにもかかわらず取得結果は異なるため、ランダムなシードを採用
					return $"{tableName} {tableAlias} TABLESAMPLE ({rowCount} ROWS) " +
						   $"REPEATABLE ({new Random().Next()}) " +
						   $"WITH(NOLOCK)";
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public override ulong? GetTableRowCount(
			IRelationalDbConnection connection, string tableSchema, string tableName)
		{
			string sql;

			// Unlike GetSampleFormat, an unrecognized version does not throw here; it falls back
			// to the legacy sysindexes query.
			switch (connection.ServerVersion)
			{
				case "MSSQL2005":
				case "MSSQL2008":
				case "MSSQL2012":
					// The index id filter (< 2) keeps only the heap (0) or clustered index (1)
					// entry, whose row count is the table's row count.
					sql = @"SELECT ddps.row_count 
									FROM sys.indexes AS i
									INNER JOIN sys.objects AS o ON i.OBJECT_ID = o.OBJECT_ID
									INNER JOIN sys.schemas AS s ON o.SCHEMA_ID = s.SCHEMA_ID
									INNER JOIN sys.dm_db_partition_stats AS ddps ON i.OBJECT_ID = ddps.OBJECT_ID AND i.index_id = ddps.index_id 
									WHERE i.index_id < 2  AND s.name = @SchemaName AND o.name = @TableName";
					break;
				default:
					sql = @"SELECT i.rowcnt AS [RowCount]
									FROM sysindexes AS i
									INNER JOIN sysobjects AS o ON i.id = o.id
									INNER JOIN sysusers AS u ON o.uid = u.uid
									WHERE i.indid < 2 AND u.name = @SchemaName AND o.name = @TableName";
					break;
			}

			using (var command = connection.CreateCommand())
			{
				command.CommandText = sql;

				var schemaParameter = command.CreateParameter();
				schemaParameter.Name = "SchemaName";
				schemaParameter.Value = tableSchema;
				command.Parameters.Add(schemaParameter);

				var tableParameter = command.CreateParameter();
				tableParameter.Name = "TableName";
				tableParameter.Value = tableName;
				command.Parameters.Add(tableParameter);

				using (var reader = command.ExecuteReader())
				{
					// When no row matches the schema and table name, null is returned.
					if (!reader.Read())
						return null;

					var value = reader.GetValue(0);
					// A database NULL also maps to null. Any other value is converted, so a count
					// of 1500 becomes 1500UL.
					return !DBNull.Value.Equals(value) ? Convert.ToUInt64(value) : null;
				}
			}
		}
	}
}
