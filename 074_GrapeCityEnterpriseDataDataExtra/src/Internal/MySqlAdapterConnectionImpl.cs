/*
 * Inner MySQL connection that forces zero-date conversion into its connection string and builds
 * MysqlAdapterCommandImpl commands. It serves table and column schema from a mapping table in the
 * local storage schema. GetSchema_Table lists original table names from that table and maps each
 * to its cache table. GetSchema_Columns walks those rows, fetches each cache table's columns and
 * relabels them with the original name. TableNamesMapping loads the same map lazily for the
 * command's cache path.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.MySql.Extract;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataSource.MySql;
using GrapeCity.Enterprise.Data.DataSource.MySql.Internal;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Belrovan.Data.Extraction.Adapter.Base;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.MySql.Internal
{
	public class MySqlAdapterConnectionImpl : AdapterConnectionBase<MySqlAdapterConnectionImpl>
	{
		public MySqlAdapterConnectionImpl() { }
        public MySqlAdapterConnectionImpl(string connectionString) : base(connectionString) { }

		private static readonly Regex _zeroDateTimeRegex = new Regex(@"\s", RegexOptions.Compiled);
        public override string ConnectionString
        {
            get => base.ConnectionString;
            // Whitespace and case are ignored when looking for the option, so any existing
            // ConvertZeroDatetime setting, true or false, is kept. Otherwise trailing semicolons
            // are trimmed and the option appended, turning "Server=h;" into
            // "Server=h;ConvertZeroDatetime=true;".
            set => base.ConnectionString = !HasConvertZeroDateTimeBuilder(value) ? (value.TrimEnd(';')+";ConvertZeroDatetime=true;") : value;
        }

        private bool HasConvertZeroDateTimeBuilder(string value)
		{
			var newValue = _zeroDateTimeRegex.Replace(value.ToUpper(), "");
			return newValue.Contains("CONVERTZERODATETIME");
		}
		protected override DbConnection CreateInnerConnection(string connectionString)
		{
			if (string.IsNullOrEmpty(connectionString))
			{
				return new GcMySqlConnection();
			}
			else
			{
				return new GcMySqlConnection(connectionString);
			}
		}

		protected override DbCommand CreateDbCommand()
			=> new MysqlAdapterCommandImpl(this);

        private Dictionary<string, string> _tableNameMapping;
		internal Dictionary<string, string> TableNamesMapping
        {
			get
            {
				// The map is loaded once from the full mapping list and kept for the life of this
				// object, so mapping rows added later are not seen. Keys are original table names
				// and values are cache table names.
				if (_tableNameMapping == null)
				{
					(_,_tableNameMapping) = GetSchema_Table(null);
				}
				return _tableNameMapping;
            }
        }

		protected override DataTable GetInnertUnifiedSchema(string collectionName, string[] restrictionValues)
		{
			DataTable dt;
			// Without a schema prefix nothing is queried, and an empty table shaped for the
			// requested collection is returned.
			if (string.IsNullOrEmpty(this.InnerConnectionSchemaPrefix))
			{
				dt = SchemaUnifierBase.CreateEmptySchema(collectionName);
			}
			else
			{
				if((collectionName.ToLower() == "tables" || collectionName.ToLower()=="columns") && this.InnerConnection.State != ConnectionState.Open)
                {
					this.InnerConnection.Open();
				}
				
				if (restrictionValues != null)
				{
					// Restrictions use four slots: index 1 holds the schema and index 2 the table,
					// while index 3 is only forwarded by the columns path.
					if (restrictionValues.Length != 4)
					{
						throw new GcException(PrivateErrorCode.InvliadRestrictionValueLength).AddInfo("RestrictionValues", restrictionValues);
					}
				}

				switch (collectionName?.ToLower())
				{
					case "tables":
						(dt,_) = GetSchema_Table(restrictionValues);
						break;
					case "columns":
						dt = GetSchema_Columns(restrictionValues);
						break;
					case "views":
						dt = SchemaUnifierBase.CreateEmptyViewCollectionSchema();
						break;
					case "foreignkeys":
						dt = SchemaUnifierBase.CreateEmptyForeignKeyCollectionSchema();
						break;
					default:
						throw new GcException(PrivateErrorCode.InvalidSchemaCollectionName).AddInfo("collectionNamme", collectionName);
				}
			}
			return dt;
		}

		#region
		private (DataTable, Dictionary<string, string>) GetSchema_Table(string[] restrictionValues)
		{
			if (restrictionValues == null)
			{
				// Index 1 is always overwritten with the local storage schema name, including in a
				// caller's array, which this method modifies in place.
				restrictionValues = new string[] { null, DataExtractorBase.GetActualLocalStorageSchemaName(InnerConnectionSchemaPrefix), null, null };
			}
			restrictionValues[1] = DataExtractorBase.GetActualLocalStorageSchemaName(InnerConnectionSchemaPrefix);
            
			var nameMapping = new Dictionary<string, string>();
			var dt = SchemaUnifierBase.CreateEmptySchema("tables");
			DbCommand command = InnerConnection.CreateCommand();
			command.CommandText = $"select * from {MySqlExtractor.QuoteIdentifier(MySqlExtractor.MappingTableName)} where {MySqlExtractor.QuoteIdentifier(MySqlExtractor.MappingTableColumn_SchemaName)} = @schemaName";
			var schemaParameter = command.CreateParameter();
			schemaParameter.ParameterName = "@schemaName";
			schemaParameter.Value = restrictionValues[1] ?? string.Empty;
			command.Parameters.Add(schemaParameter);
			// A value at index 2 adds an equality filter on the mapping table's table-name column.
			if (restrictionValues[2]!=null)
			{
				command.CommandText += $" and {MySqlExtractor.QuoteIdentifier(MySqlExtractor.MappingTableColumn_DatabaseTableName)} = @tableName";
				var tableParameter = command.CreateParameter();
				tableParameter.ParameterName = "@tableName";
				tableParameter.Value = restrictionValues[2];
				command.Parameters.Add(tableParameter);
			}
			using (DbDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					// Columns are read by position. The first is unused, the second is the
					// reported name and the map key, and the third is its cache table. A repeated
					// name makes Dictionary.Add throw.
					var originSchemaName = reader.GetString(0);
					var originTableName = reader.GetString(1);
					var cacheTableName = reader.GetString(2);
					dt.Rows.Add(restrictionValues[1], originTableName);
					nameMapping.Add(originTableName.ToString(), cacheTableName.ToString());
				}
			}
			return (dt,nameMapping);
		}
		
		private DataTable GetSchema_Columns(string[] restrictionValues)
		{
			var schemaPrefix = DataExtractorBase.GetActualLocalStorageSchemaName(InnerConnectionSchemaPrefix);
			var dt = SchemaUnifierBase.CreateEmptySchema("columns");
			string apiSchema = string.Empty;
			//当schema/库为空时，使用Schema。Table为空时，返回Schema内的所有东西。
			if (restrictionValues == null || restrictionValues[1]==null)
			{
				apiSchema= schemaPrefix;
			}
			else
			{
				apiSchema = restrictionValues[1];
			}
			

			// The first item lists original table names; the second maps each one to the cache
			// table whose columns are fetched.
			var t = GetSchema_Table(new string[] { null, apiSchema, restrictionValues?[2], null });
			for (var i =0;i<t.Item1.Rows.Count;i++)
			{
				DataTable tmp;
				if (restrictionValues == null)
				{
					// Without restrictions no column filter is passed, so every column of the
					// cache table is returned.
					tmp = ((IGetUnifiedSchema)InnerConnection).GetSchema("columns", new string[] { null, null, t.Item2[t.Item1.Rows[i]["TableName"].ToString()], null });
				}
				else
				{
					// When a table restriction is given, only that table's mapping is listed, and
					// its cache table is queried.
					string tableName = t.Item2[t.Item1.Rows[i]["TableName"].ToString()];
					tmp = ((IGetUnifiedSchema)InnerConnection).GetSchema("columns", new string[] { null, null, tableName, restrictionValues[3]});
				}
				
				foreach (DataRow row in tmp.Rows)
				{
					// Each row's cache table name is replaced by the original name before the row
					// is copied, so the result refers to the original table.
					row["TableName"] = t.Item1.Rows[i]["TableName"];
					dt.Rows.Add(row.ItemArray);
				}
			}
			return dt;
		}
		#endregion
	}
}
