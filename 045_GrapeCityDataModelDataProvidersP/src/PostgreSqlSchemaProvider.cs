/*
 * Reads PostgreSQL catalog metadata into the semantic model's schema items: tables and views with
 * their columns, indexes, and foreign keys. GetSchemaImpl dispatches on the requested schema type
 * to one reader method per kind. Each of those builds its command through CreateCommand, which
 * appends schema and name restrictions taken from the filter to a fixed catalog query. It then
 * buffers the rows and shapes them into Table, View, Index or ForeignKey objects. Columns take a
 * second path: GetColumns runs a zero-row SELECT per table, and GetSchema turns that result's
 * schema table into Column items with normalized sizes and widened unsigned types.
 */
#region Namespace Imports
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;

using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using DbConnection = System.Data.Common.DbConnection;
using SchemaType = GrapeCity.DataModel.SemanticModeling.Data.SchemaType;
using IDataReader = System.Data.IDataReader;
using IDbCommand = System.Data.IDbCommand;
using DbCommand = System.Data.Common.DbCommand;
using CommandType = System.Data.CommandType;
using CommandBehavior = System.Data.CommandBehavior;
#endregion

namespace GrapeCity.DataModel.DataProviders.PostgreSQL
{
	internal class PostgreSqlSchemaProvider : SchemaProvider
	{
		protected override IEnumerable<SchemaItem> GetSchemaImpl(DbConnection connection, SchemaType schemaType, ISchemaFilter filter)
		{
			// A filter of any other ISchemaFilter type becomes null here, and CreateCommand then
			// adds no restrictions, so every matching object is returned.
			SchemaFilter sFilter = filter as SchemaFilter;
			switch (schemaType)
			{
				case SchemaType.Tables:
				case SchemaType.TablesWithColumns:
					// Both table types fetch columns. ToList forces the deferred per-table
					// GetColumns calls now, while the connection is still usable, instead of
					// leaving them to the caller's enumeration.
					return GetTableSchema(connection, sFilter, true).ToList().AsReadOnly();

				case SchemaType.Indexes:
					return GetIndexSchema(connection, sFilter).ToList().AsReadOnly();

				case SchemaType.ForeignKeys:
					return GetForeignKeySchema(connection, sFilter).ToList().AsReadOnly();

				case SchemaType.Procedures:
					// Procedures are not read; callers always get an empty result.
					return new SchemaItem[0];

				default:
					// Any schema type not handled above is rejected rather than yielding an empty
					// result.
					throw new InvalidEnumArgumentException("schemaType", (int) schemaType, typeof (SchemaType));
			}
		}

		public override IEnumerable<SchemaItem> GetSchema(IDataReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			// A null schema table yields an empty result rather than an exception.
			DataTable schemaTable = reader.GetSchemaTable();
			if (schemaTable == null)
			{
				return new SchemaItem[0];
			}

			// These three columns are optional in a schema table, so their presence is checked
			// once here; a missing column makes the matching flag false for every row.
			bool hasIsReadOnly = schemaTable.Columns.Contains(SchemaColumn.IsReadOnly);
			bool hasIsAutoIncrement = schemaTable.Columns.Contains(SchemaColumn.IsAutoIncrement);
			bool hasIsLong = schemaTable.Columns.Contains(SchemaColumn.IsLong);

			List<SchemaItem> schemaItems = new List<SchemaItem>();
			foreach (DataRow schemaRow in schemaTable.Rows)
			{
				string name = Convert.ToString(schemaRow[SchemaColumn.Name], CultureInfo.InvariantCulture);
				Type dataType = GetValue<Type>(schemaRow, SchemaColumn.DataType);
				// A DBNull in AllowDBNull is read as nullable, so an unknown nullability never
				// produces a non-null column.
				bool isNullable = schemaRow[SchemaColumn.IsNullable] == DBNull.Value || Convert.ToBoolean(schemaRow[SchemaColumn.IsNullable], CultureInfo.InvariantCulture);
				bool isReadOnly = hasIsReadOnly && ToBoolean(schemaRow[SchemaColumn.IsReadOnly], false);
				bool isAutoIncrement = hasIsAutoIncrement && ToBoolean(schemaRow[SchemaColumn.IsAutoIncrement], false);
				bool isLongColumnType = hasIsLong && ToBoolean(schemaRow[SchemaColumn.IsLong], false);	//Is long varchar, is long varbinar

				// Only a boxed int is accepted as the provider type; any other value, including
				// DBNull, becomes 0.
				int providerType = schemaRow[SchemaColumn.ProviderType] is int ? Convert.ToInt32(schemaRow[SchemaColumn.ProviderType], CultureInfo.InvariantCulture) : 0;
				int dataSize;
				int mappingColumnSize;
				// Fixed-width types take their size from MappingColumnSizeFromDataType and ignore
				// the reported ColumnSize. For example, an Int32 column gets 4 whatever the reader
				// reports, while a string column keeps its ColumnSize.
				dataSize = MappingColumnSizeFromDataType(dataType.Name, out mappingColumnSize) ? mappingColumnSize : Convert.ToInt32(schemaRow[SchemaColumn.DataSize], CultureInfo.InvariantCulture);

				// Precision and scale fall back to 0 when the reader reports DBNull.
				int numericPrecision = ToInt32(schemaRow[SchemaColumn.NumericPrecision], 0);
				int numericScale = ToInt32(schemaRow[SchemaColumn.NumericScale], 0);

				SchemaItem si = new Column(name, AdjustType(dataType), dataSize, isNullable, isAutoIncrement, isLongColumnType)
				                {
					                IsReadOnly = isReadOnly,
					                NumericPrecision = numericPrecision,
					                NumericScale = numericScale,
					                ProviderType = providerType
				                };
				schemaItems.Add(si);
			}
			return schemaItems.AsReadOnly();
		}

		/// <summary>
		/// Shared by the optional flags above: null and DBNull map to the default, and any other
		/// value goes through Convert.
		/// </summary>
		private static bool ToBoolean(object value, bool defaultValue)
		{
			if (value == null || value is DBNull)
			{
				return defaultValue;
			}

			return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Same null and DBNull handling as ToBoolean, used for precision and scale.
		/// </summary>
		private static int ToInt32(object value, int defaultValue)
		{
			if (value == null || value is DBNull)
			{
				return defaultValue;
			}

			return Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Null and DBNull give default(T), which is null for the Type lookup; any other value is
		/// cast directly and must already be a T.
		/// </summary>
		private static T GetValue<T>(DataRow row, string name)
		{
			object val = row[name];
			if (val == null || val is DBNull)
			{
				return default(T);
			}

			return (T) val;
		}

		/// <summary>
		/// Matches on the lowercased CLR type name, such as "Int64" becoming "int64" and mapping to
		/// 8. Types not listed report false with a size of 0, which tells GetSchema to keep the
		/// reader's ColumnSize.
		/// </summary>
		private bool MappingColumnSizeFromDataType(string typeName, out int columnSize)
		{
			switch (typeName.ToLower())
			{
				case "boolean":
					columnSize = 1;
					return true;

				case "int16":
					columnSize = 2;
					return true;

				case "int32":
					columnSize = 4;
					return true;

				case "int64":
					columnSize = 8;
					return true;

				case "single":
					columnSize = 4;
					return true;

				case "double":
					columnSize = 8;
					return true;

				case "datetime":
					columnSize = 4;
					return true;

				case "guid":
					columnSize = 16;
					return true;

				default:
					columnSize = 0;
					return false;
			}
		}

		/// <summary>
		/// Remap column type as required by engine, e.g. byte/sbyte -> short, ushort -> int, uint/ulong -> long.
		/// </summary>
		/// <param name="type">Incomig column type</param>
		/// <returns>Remapped column type</returns>
		private static Type AdjustType(Type type)
		{
			// A null type gives TypeCode.Empty and is returned unchanged by the default branch.
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.SByte:
				case TypeCode.Byte:
					return typeof (short);
				case TypeCode.UInt16:
					return typeof (int);
				case TypeCode.UInt32:
				case TypeCode.UInt64:
					return typeof (long);
				default:
					return type;
			}
		}

		private IEnumerable<SchemaItem> GetTableSchema(DbConnection connection, SchemaFilter filter, bool withColumns)
		{
			// The filter's schema and item name restrict information_schema.tables through the
			// table_schema and table_name conditions.
			using (DbCommand command = CreateCommand(connection, filter, TableInfo.Query, TableInfo.SchemaRestriction, TableInfo.NameRestriction))
			using (var reader = command.ExecuteReader())
			{
				// ToList buffers the name, schema and type while the reader is open. The later
				// Selects run deferred, after this reader is disposed, so each GetColumns query
				// never overlaps it. Rows whose type is neither a base table nor a view are
				// dropped.
				return (from row in reader.ReadAll()
					   let type = row.GetString(TableInfo.Type)
					   where type == TableType.Table || type == TableType.View
					   select new
							  {
								  Type = type,
								  Name = reader.GetString(TableInfo.Name),
								  Schema = reader.GetString(TableInfo.Schema)
							  }).ToList()
					.Select(row => new {row, columns = withColumns ? GetColumns(connection, row.Schema, row.Name, row.Type == TableType.Table) : new Column[0]})
					.Select(x => x.row.Type == TableType.Table ? new Table(x.row.Schema, x.row.Name, x.columns) : (SchemaItem)new View(x.row.Schema, x.row.Name, x.columns));
			}
		}

		private IEnumerable<Column> GetColumns(DbConnection connection, string tableSchema, string tableName, bool isTable)
		{
			try
			{
				using (DbCommand command = connection.CreateCommand())
				{
					// LIMIT 0 returns no rows, so only the result metadata is read. Both names are
					// quoted with embedded double quotes doubled, so a name such as my"tab becomes
					// "my""tab".
					command.CommandText = string.Format("SELECT * FROM \"{0}\".\"{1}\" LIMIT 0", EscapeIdentifier(tableSchema), EscapeIdentifier(tableName));
					command.CommandType = CommandType.Text;
					// Base tables are read with KeyInfo and views with SchemaOnly.
					using (DbDataReader reader = command.ExecuteReader(isTable ? CommandBehavior.KeyInfo : CommandBehavior.SchemaOnly))
					{
						// GetSchema has already buffered its list, so this deferred filter stays
						// valid after the reader and command are disposed. It drops columns whose
						// CLR type IsUnsupportedColumnType rejects.
						return GetSchema(reader).OfType<Column>().Where(c => !IsUnsupportedColumnType(c.DataType));
					}
				}
			}
			catch (Exception e)
			{
				// Any failure, from the query or from reading the schema, is traced, and the table
				// or view is still returned, with no columns.
				DiagContext.DataSourceView.TraceError("Unable to get columns for table '\"{0}\".\"{1}\"'. {2}", tableSchema, tableName, e);
				return new Column[0];
			}
		}

		private static string EscapeIdentifier(string identifier)
		{
			// Null passes through unchanged; otherwise each double quote is doubled for use inside
			// a quoted identifier.
			return identifier == null ? null : identifier.Replace("\"", "\"\"");
		}

		private static class TableInfo
		{
			/// <summary>
			/// Excludes information_schema and every schema starting with pg_, compared
			/// case-insensitively. It also excludes objects with no rows in
			/// information_schema.columns.
			/// </summary>
			public const string Query = @"SELECT 
												ist.table_schema AS ""Schema"",
												ist.table_name AS ""Name"",
												ist.table_type AS ""Type""
										FROM information_schema.tables ist
										WHERE LOWER(ist.table_schema) <> 'information_schema' AND SUBSTRING(LOWER(ist.table_schema) from 1 for 3) <> 'pg_' 
										AND EXISTS (SELECT * FROM information_schema.columns isc 
													WHERE isc.table_catalog = ist.table_catalog AND isc.table_schema = ist.table_schema AND isc.table_name = ist.table_name)";

			/// <summary>
			/// The conditions are appended after the query's WHERE clause by BuildQuery and bound
			/// by CreateCommand to the TableSchema and TableName parameters.
			/// </summary>
			public const string SchemaRestriction = "table_schema = :TableSchema";
			public const string NameRestriction = "table_name = :TableName";

			public const string Name = "Name";
			public const string Schema = "Schema";
			public const string Type = "Type";
		}

		private static class TableType
		{
			/// <summary>
			/// Compared to information_schema.tables.table_type; rows with any other type are
			/// skipped in GetTableSchema.
			/// </summary>
			public const string Table = "BASE TABLE";
			public const string View = "VIEW";
		}

		private static class ForeignKeyInfo
		{
			public const string Name = "Name";
			public const string ReferencedKeyName = "ReferencedKeyName";
			public const string TargetTableSchema = "TargetTableSchema";
			public const string TargetTableName = "TargetTableName";
			public const string TargetColumn = "TargetColumn";
			public const string SourceTableSchema = "SourceTableSchema";
			public const string SourceTableName = "SourceTableName";
			public const string SourceColumn = "SourceColumn";

			/// <summary>
			/// One row per column pair of each foreign key. kcu is the constrained side and is
			/// aliased Target. ccu is the referenced unique key's column at the same position and
			/// is aliased Source.
			/// </summary>
			public const string Query = @"SELECT 	
													tc.constraint_name AS ""Name"", 
													ccu.constraint_name AS ""ReferencedKeyName"",
													kcu.table_schema AS ""TargetTableSchema"",
													kcu.table_name AS ""TargetTableName"",
													kcu.column_name AS ""TargetColumn"",
													ccu.table_schema AS ""SourceTableSchema"",
													ccu.table_name AS ""SourceTableName"",
													ccu.column_name AS ""SourceColumn""
											FROM information_schema.table_constraints tc
											LEFT JOIN information_schema.key_column_usage kcu
											ON tc.constraint_catalog = kcu.constraint_catalog AND tc.constraint_schema = kcu.constraint_schema AND tc.constraint_name = kcu.constraint_name
											LEFT JOIN information_schema.referential_constraints rc 
											ON tc.constraint_catalog = rc.constraint_catalog AND tc.constraint_schema = rc.constraint_schema AND tc.constraint_name = rc.constraint_name
											LEFT JOIN information_schema.key_column_usage ccu
											ON rc.unique_constraint_catalog = ccu.constraint_catalog AND rc.unique_constraint_schema = ccu.constraint_schema AND rc.unique_constraint_name = ccu.constraint_name AND kcu.position_in_unique_constraint = ccu.ordinal_position
											WHERE LOWER(tc.constraint_type) = 'foreign key'";

			/// <summary>
			/// Schema and name filters apply to the referenced (Source) table, not to the table
			/// that declares the key.
			/// </summary>
			public const string SchemaRestriction = "ccu.table_schema = :TableSchema";
			public const string TableRestriction = "ccu.table_name = :TableName";
		}

		private static IEnumerable<SchemaItem> GetForeignKeySchema(DbConnection connection, SchemaFilter filter)
		{
			using (DbCommand command = CreateCommand(connection, filter, ForeignKeyInfo.Query, ForeignKeyInfo.SchemaRestriction, ForeignKeyInfo.TableRestriction))
			using (var reader = command.ExecuteReader())
			{
				// Rows are buffered before the reader closes, then grouped by constraint name so a
				// multi-column key becomes one ForeignKey. Its referenced key name comes from the
				// group's first row.
				return (from row in reader.ReadAll()
						let name = (string) row["Name"]
						let referencedKeyName = (string) row["ReferencedKeyName"]
						let targetTableSchema = (string) row["TargetTableSchema"]
						let targetTableName = (string) row["TargetTableName"]
						let targetColumn = (string) row["TargetColumn"]
						let sourceTableSchema = (string) row["SourceTableSchema"]
						let sourceTableName = (string) row["SourceTableName"]
						let sourceColumn = (string) row["SourceColumn"]
						select new
							   {
								   name, referencedKeyName,
								   target = new ColumnReference(targetTableSchema, targetTableName, targetColumn),
								   source = new ColumnReference(sourceTableSchema, sourceTableName, sourceColumn)
							   }).ToList()
					.GroupBy(key => key.name)
					.Select(x => new ForeignKey("", x.Key, x.First().referencedKeyName, x.Select(y => new ConstraintRelation(y.source, y.target))));
			}
		}

		private static class IndexInfo
		{
			public const string Name = "IndexName";
			public const string IsPrimaryKey = "IsPrimary";
			public const string IsUnique = "IsUnique";
			public const string ColumnName = "ColumnName";

			/// <summary>
			/// Joins each index to its table and to every table column listed in indkey, giving one
			/// row per indexed column. relkind 'r' keeps ordinary tables and 'i' keeps indexes, and
			/// system schemas are excluded as in the table query.
			/// </summary>
			public const string Query = @"SELECT 
												n.nspname AS ""SchemaName"", 
												c.relname AS ""TableName"", 
												a.attname AS ""ColumnName"",
												i.relname AS ""IndexName"", 
												x.indisunique AS ""IsUnique"",
												x.indisprimary AS ""IsPrimary""
											FROM pg_index x
											JOIN pg_class c ON c.oid = x.indrelid
											JOIN pg_class i ON i.oid = x.indexrelid
											JOIN pg_attribute a ON a.attrelid = c.oid AND a.attnum = ANY(x.indkey)
											LEFT JOIN pg_namespace n ON n.oid = c.relnamespace
											WHERE c.relkind = 'r'::""char"" AND i.relkind = 'i'::""char""
											AND LOWER(n.nspname) <> 'information_schema' AND SUBSTRING(LOWER(n.nspname) from 1 for 3) <> 'pg_'";

			public const string SchemaRestriction = "n.nspname = :TableSchema";
			public const string TableRestriction = "c.relname = :TableName";
		}

		private static IEnumerable<SchemaItem> GetIndexSchema(DbConnection connection, SchemaFilter filter)
		{
			using (DbCommand command = CreateCommand(connection, filter, IndexInfo.Query, IndexInfo.SchemaRestriction, IndexInfo.TableRestriction))
			using (var reader = command.ExecuteReader())
			{
				// Rows are grouped by index name, and the primary and unique flags come from each
				// group's first row. For example, an index over two columns yields two rows and
				// one Index with two IndexedColumns.
				return (from row in reader.ReadAll()
						let name = row.GetString(IndexInfo.Name)
						let isPrimaryKey = row.GetBoolean(IndexInfo.IsPrimaryKey)
						let isUnique = row.GetBoolean(IndexInfo.IsUnique)
						let columnName = row.GetString(IndexInfo.ColumnName)
						select new
							   {
								   name, isPrimaryKey, isUnique, columnName
							   }).ToList()
					.GroupBy(row => row.name).Select(g => new {g, first = g.First()})
					.Select(c => (SchemaItem) new global::GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.Index("",
					                                                                                                           c.g.Key,
					                                                                                                           c.first.isPrimaryKey,
					                                                                                                           c.first.isUnique,
					                                                                                                           c.g.Select(y => new IndexedColumn(y.columnName))))
					.ToList().AsReadOnly();
			}
		}

		/// <summary>
		/// Null counts as unsupported. byte[], Guid and TimeSpan are explicitly allowed, and any
		/// other type whose TypeCode is Object is rejected, while primitives, string, decimal and
		/// DateTime pass.
		/// </summary>
		private static bool IsUnsupportedColumnType(Type columnType)
		{
			if (columnType == null)
			{
				return true;
			}

			if (columnType == typeof (byte[]) || columnType == typeof (Guid) || columnType == typeof (TimeSpan))
			{
				return false;
			}

			return Type.GetTypeCode(columnType) == TypeCode.Object;
		}

		private static void CreateParameter(IDbCommand command, string name, string value)
		{
			IDbDataParameter param = command.CreateParameter();
			param.ParameterName = name;
			// A null value is sent as DBNull rather than as a missing value.
			param.Value = (object) value ?? DBNull.Value;
			command.Parameters.Add(param);
		}

		/// <summary>
		/// Each restriction is joined with " AND ", so the base query must already end inside a
		/// WHERE clause. With no restrictions, the query is returned unchanged.
		/// </summary>
		private static string BuildQuery(string query, params string[] restrictions)
		{
			StringBuilder sb = new StringBuilder(query);
			foreach (string restriction in restrictions)
			{
				sb.Append(" AND ");
				sb.Append(restriction);
			}
			return sb.ToString();
		}

		private static class SchemaColumn
		{
			public const string Name = "ColumnName";
			public const string IsNullable = "AllowDBNull";
			public const string DataType = "DataType";
			public const string DataSize = "ColumnSize";
			public const string IsReadOnly = "IsReadOnly";
			public const string IsAutoIncrement = "IsAutoIncrement";
			public const string IsLong = "IsLong";
			public const string NumericPrecision = "NumericPrecision";
			public const string NumericScale = "NumericScale";
			public const string ProviderType = "ProviderType";
		}

		private static DbCommand CreateCommand(DbConnection connection, SchemaFilter filter, string query, string schemaRestriction, string nameRestriction)
		{
			string scheme = filter != null ? filter.SchemaName : null;
			string name = filter != null ? filter.SchemaItemName : null;

			DbCommand command = connection.CreateCommand();
			// Chooses between four query shapes. For example, a filter with schema "public" and no
			// item name appends only the schema restriction and binds only TableSchema. A null
			// filter, or empty values, runs the unrestricted query.
			if (!string.IsNullOrEmpty(scheme) && !string.IsNullOrEmpty(name))
			{
				command.CommandText = BuildQuery(query, schemaRestriction, nameRestriction);

				CreateParameter(command, "TableName", name);
				CreateParameter(command, "TableSchema", scheme);
			}
			else if (!string.IsNullOrEmpty(scheme))
			{
				command.CommandText = BuildQuery(query, schemaRestriction);

				CreateParameter(command, "TableSchema", scheme);
			}
			else if (!string.IsNullOrEmpty(name))
			{
				command.CommandText = BuildQuery(query, nameRestriction);
				CreateParameter(command, "TableName", name);
			}
			else
			{
				command.CommandText = query;
			}

			command.CommandType = CommandType.Text;
			// The caller owns the returned command and disposes it.
			return command;
		}
	}
}
