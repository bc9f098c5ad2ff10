/*
 * Reads SQL Server schema metadata over an open DbConnection and turns it into semantic-model
 * items: tables and views with their columns, indexes, foreign keys, and stored procedures with
 * their parameters. GetSchemaImpl picks a branch by SchemaType. Each branch builds a command,
 * binds values through CreateParameter, runs a reader and projects its rows into model objects.
 * Column lists come from a zero-row SELECT whose reader schema passes through GetSchema and
 * UpdateColumn. Procedure parameter types are rebuilt as native type strings by UpdateNativeType,
 * using the limits in the DataTypeMappings table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Linq;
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
using CommandBehavior = System.Data.CommandBehavior;
using Index = GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.Index;

namespace GrapeCity.DataModel.DataProviders.MSSQL
{
	
	public sealed class MsSqlSchemaProvider : SchemaProvider
	{
		
		/// <summary>
		/// Column names of the table rowsets read in GetTables. The queries there use the same
		/// literals inline, so renaming a constant here does not change them.
		/// </summary>
		private static class TableInfo
		{
			
			public const string Schema = "TABLE_SCHEMA";

			
			public const string Name = "TABLE_NAME";

			
			public const string Type = "TABLE_TYPE";
		}

		
		private static class ProcedureInfo
		{
			
			public const string Schema = "Schema";

			
			public const string Name = "Name";

			
			public const string Type = "Type";
		}

		
		/// <summary>
		/// FK_ columns describe the referencing table and PK_ columns the referenced one.
		/// GetForeignKeys builds each relation's Source from the FK_ side and its Target from the
		/// PK_ side.
		/// </summary>
		private static class ForeignKeyInfo
		{
			
			public const string Name = "FK_NAME";

			
			public const string ReferencedKeyName = "PK_NAME";

			
			public const string TargetTableSchema = "FK_TABLE_SCHEMA";

			
			public const string TargetTableName = "FK_TABLE_NAME";

			
			public const string TargetColumnName = "FK_COLUMN_NAME";

			
			public const string SourceTableSchema = "PK_TABLE_SCHEMA";

			
			public const string SourceTableName = "PK_TABLE_NAME";

			
			public const string SourceColumnName = "PK_COLUMN_NAME";
		}

		
		private static class IndexInfo
		{
			
			public const string Name = "INDEX_NAME";

			
			public const string IsPrimaryKey = "PRIMARY_KEY";

			
			public const string IsUnique = "UNIQUE";

			
			public const string ColumnName = "COLUMN_NAME";
		}

		
		/// <summary>
		/// Produced by GetProcedureType from the sys.procedures type code. GetProcedures keeps only
		/// the Procedure entries.
		/// </summary>
		private enum ProcedureType
		{
			
			Unknown,
			
			Procedure,
			
			Function
		}

		
		/// <summary>
		/// Cast directly from the integer PARAMETER_TYPE column. Any value other than these two
		/// falls through to Input in GetParameterMode.
		/// </summary>
		private enum ParameterKind
		{
			
			InOut = 2,
			
			Result = 4
		}

		
		private static class ParameterInfo
		{
			
			public const string Name = "PARAMETER_NAME";

			
			public const string DataType = "TYPE_NAME";

			
			public const string Position = "ORDINAL_POSITION";

			
			public const string Kind = "PARAMETER_TYPE";

			
			public const string IsNullable = "IS_NULLABLE";

			
			public const string HasDefault = "PARAMETER_HASDEFAULT";

			
			public const string Size = "CHARACTER_MAXIMUM_LENGTH";

			
			public const string Precision = "NUMERIC_PRECISION";

			
			public const string Scale = "NUMERIC_SCALE";
		}

		
		/// <summary>
		/// Native type names are matched exactly and case-sensitively. Each lookup scans the list
		/// in order and uses the first entry with that name, so an unlisted name behaves as having
		/// no size, precision or scale.
		/// </summary>
		private static class DataTypeMappings
		{
			
			private class DataTypeMapping
			{
				
				public DataTypeMapping(string name, Type type)
					: this(name, type, null, null, false)
				{
				}

				
				public DataTypeMapping(string name, Type type, int? maxSize)
					: this(name, type, maxSize, null, false)
				{
				}

				
				/// <summary>
				/// Leaves MaxSize null, so a mapping built here is never treated as variable-size.
				/// That is why UpdateNativeType reaches the precision branch for float, decimal and
				/// numeric.
				/// </summary>
				public DataTypeMapping(string name, Type type, int? maxPrecision, bool variableScale)
					: this(name, type, null, maxPrecision, variableScale)
				{
				}

				private DataTypeMapping(string name, Type type, int? maxSize, int? maxPrecision, bool variableScale)
				{
					Name = name;
					Type = type;
					MaxSize = maxSize;
					MaxPrecision = maxPrecision;
					IsVarScale = variableScale;
				}

				
				public string Name { get; private set; }

				
				public Type Type { get; private set; }

				
				public int? MaxSize { get; private set; }

				
				public int? MaxPrecision { get; private set; }

				
				public bool IsVarScale { get; private set; }

				
				/// <summary>
				/// Set only for varchar, nvarchar and varbinary. It makes GetSize emit "max" above
				/// the limit instead of clamping to it.
				/// </summary>
				public bool IsLargeType { get; set; }
			}

			private static readonly IEnumerable<DataTypeMapping> DataTypes = new List<DataTypeMapping>
			{
				
				new("text", typeof(string)),
				
				new("ntext", typeof(string)),
				
				new("int", typeof(int)),
				
				new("smallint", typeof(short)),
				
				new("tinyint", typeof(byte)),
				
				new("bigint", typeof(long)),
				
				new("money", typeof(decimal)),
				
				new("smallmoney", typeof(decimal)),
				
				new("bit", typeof(bool)),
				
				new("real", typeof(float)),
				
				new("datetime", typeof(DateTime)),
				
				new("smalldatetime", typeof(DateTime)),
				
				new("date", typeof(DateTime)),
				
				new("time", typeof(TimeSpan)),
				
				new("datetime2", typeof(DateTime)),
				
				new("datetimeoffset", typeof(DateTimeOffset)),
				
				new("timestamp", typeof(byte[])),
				
				new("image", typeof(byte[])),
				
				new("uniqueidentifier", typeof(Guid)),
				
				new("table", typeof(Table)),
				
				new("char", typeof(string), 8000),
				
				new("nchar", typeof(string), 4000),
				
				new("varchar", typeof(string), 8000)
				{
					IsLargeType = true
				},
				
				new("nvarchar", typeof(string), 4000)
				{
					IsLargeType = true
				},
				
				new("binary", typeof(byte[]), 8000),
				
				new("varbinary", typeof(byte[]), 8000)
				{
					IsLargeType = true
				},
				
				new("float", typeof(double), 53, false),
				
				new("decimal", typeof(decimal), 38, true),
				
				new("numeric", typeof(decimal), 38, true)
			};

			/// <summary>
			/// These three predicates let UpdateNativeType choose which suffix to append. A name
			/// missing from the table makes all of them false, so the type string is returned
			/// unchanged.
			/// </summary>
			public static bool IsVariableSizeType(string nativeDataType)
			{
				return DataTypes.Any((DataTypeMapping x) => x.Name == nativeDataType && x.MaxSize.HasValue);
			}

			public static bool IsVariablePrecisionType(string nativeDataType)
			{
				return DataTypes.Any((DataTypeMapping x) => x.Name == nativeDataType && x.MaxPrecision.HasValue);
			}

			public static bool IsVariableScaleType(string nativeDataType)
			{
				return DataTypes.Any((DataTypeMapping x) => x.Name == nativeDataType && x.IsVarScale);
			}

			public static Type GetMappedType(string nativeDataType)
			{
				DataTypeMapping dataTypeMapping = DataTypes.FirstOrDefault((DataTypeMapping x) => x.Name == nativeDataType);
				return dataTypeMapping?.Type;
			}

			/// <summary>
			/// Fixed-length types are clamped and large types switch to "max". For example, binary
			/// with 9000 gives "8000", varchar with 10000 gives "max", and nvarchar with 200 gives
			/// "200". Types without MaxSize throw.
			/// </summary>
			public static string GetSize(string nativeDataType, int desiredSize)
			{
				DataTypeMapping dataTypeMapping = DataTypes.FirstOrDefault((DataTypeMapping x) => x.Name == nativeDataType);
				if (dataTypeMapping == null || !dataTypeMapping.MaxSize.HasValue)
				{
					throw new ArgumentException(string.Format("{0} type has no size metric.", nativeDataType));
				}
				if (!dataTypeMapping.IsLargeType)
				{
					return Math.Min(dataTypeMapping.MaxSize.Value, desiredSize).ToString();
				}
				if (desiredSize > dataTypeMapping.MaxSize)
				{
					return "max";
				}
				return desiredSize.ToString();
			}

			/// <summary>
			/// Clamps to the type's maximum. For example, float with 60 gives 53 and decimal with
			/// 40 gives 38.
			/// </summary>
			public static int GetPrecision(string nativeDataType, int desiredPrecision)
			{
				DataTypeMapping dataTypeMapping = DataTypes.FirstOrDefault((DataTypeMapping x) => x.Name == nativeDataType);
				if (dataTypeMapping == null || !dataTypeMapping.MaxPrecision.HasValue)
				{
					throw new ArgumentException(string.Format("{0} type has no precision metric.", nativeDataType));
				}
				return Math.Min(dataTypeMapping.MaxPrecision.Value, desiredPrecision);
			}

			/// <summary>
			/// Only decimal and numeric pass the check, so float throws here. The scale is capped
			/// at the already clamped precision; for example, decimal precision 10 with scale 12
			/// gives 10.
			/// </summary>
			public static int GetScale(string nativeDataType, int precision, int desiredScale)
			{
				if (DataTypes.FirstOrDefault((DataTypeMapping x) => x.Name == nativeDataType && x.IsVarScale) == null)
				{
					throw new ArgumentException(string.Format("{0} type has no scale metric.", nativeDataType));
				}
				return Math.Min(precision, desiredScale);
			}
		}

		
		private const int MaxBinarySize = 8000;

		
		private const int MaxCharSize = 8000;

		
		private const int MaxNCharSize = 4000;

		
		private const int MaxPrecision = 38;

		
		/// <summary>
		/// Excludes shipped objects. In the LIKE pattern, the bracketed underscore matches a
		/// literal underscore. GetProcedures appends the two restriction fragments below with a
		/// leading AND.
		/// </summary>
		private const string ProceduresQuery = "SELECT SCHEMA_NAME([schema_id]) AS [Schema], [name] AS [Name], [type] AS [Type]\r\n\t\t\t\t\t\t\t\t\t\t\t\t FROM sys.procedures\r\n\t\t\t\t\t\t\t\t\t\t\t\t WHERE objectproperty([object_id], 'IsProcedure') = 1 AND objectproperty([object_id], 'IsMSShipped') = 0 \r\n\t\t\t\t\t\t\t\t\t\t\t\t AND [name] NOT LIKE 'sp[_]%diagram%'";

		
		private const string ProceduresQuerySchemaRestriction = " AND SCHEMA_NAME([schema_id]) LIKE @ProcedureSchema";

		
		private const string ProceduresQueryNameRestriction = " AND [name] LIKE @ProcedureName";

		/// <summary>
		/// Keys are CLR full type names, compared against Column.DataType.ToString() in
		/// UpdateColumn. The values replace the column's provider type.
		/// </summary>
		private static readonly Dictionary<string, MsSqlDbType> SpecialTypes = new Dictionary<string, MsSqlDbType>
		{
			
			["Microsoft.SqlServer.Types.SqlHierarchyId"] = MsSqlDbType.HierarchyId,
			
			["Microsoft.SqlServer.Types.SqlGeography"] = MsSqlDbType.Geography,
			
			["Microsoft.SqlServer.Types.SqlGeometry"] = MsSqlDbType.Geometry
		};

		/// <summary>
		/// GetColumns drops any column whose provider type is in this list.
		/// </summary>
		private static readonly IEnumerable<MsSqlDbType> UnsupportedTypes = new List<MsSqlDbType>
		{
			MsSqlDbType.HierarchyId,
			MsSqlDbType.Geography,
			MsSqlDbType.Geometry,
			MsSqlDbType.UnknownType
		};

		
		private const string TablesQuery = "EXEC sp_tables_rowset;2 @TableSchema";

		
		private const string TableQuery = "EXEC sp_tables_rowset @TableName, @TableSchema";

		
		private const string IndexesQuery = "EXEC sp_indexes_rowset;2 NULL, @TableSchema";

		
		private const string ForeignKeysQuery = "EXEC sp_foreign_keys_rowset;3 @PK_TableSchema, NULL, @FK_TableSchema, NULL";

		
		private const string TableIndexesQuery = "EXEC sp_indexes_rowset @TableName, NULL, @TableSchema";

		
		private const string ParameterQuery = "EXEC sp_procedure_params_rowset @Name, NULL, @Schema";

		
		/// <summary>
		/// Ends with a space so that GetTables can append "and ..." clauses directly. Type U is
		/// reported as Table and every other selected object (only V) as View.
		/// </summary>
		private const string CRMTablesQuery = @"SELECT schema_name(t.schema_id) as TABLE_SCHEMA, name as TABLE_NAME, case type when 'U' then 'Table' else 'View' end as TABLE_TYPE FROM sys.objects t WHERE (type = 'U' or type = 'V') ";

		
		/// <summary>
		/// The provider's dispatch point. A null connection throws before any command is built. Any
		/// other SchemaType value throws InvalidEnumArgumentException.
		/// </summary>
		protected override IEnumerable<SchemaItem> GetSchemaImpl(DbConnection connection, SchemaType schemaType, ISchemaFilter filter)
		{
			if (connection == null)
			{
				throw new ArgumentNullException("connection");
			}
			// A filter that is not a SchemaFilter becomes null here, and every branch then runs
			// unfiltered.
			SchemaFilter schemaFilter = filter as SchemaFilter;
			switch (schemaType)
			{
			case SchemaType.Tables:
			case SchemaType.TablesWithColumns:
				// ToList forces the per-table GetColumns calls to run now, while the connection is
				// still in the caller's hands. Both table schema types load columns.
				return GetTables(connection, schemaFilter, true).ToList().AsReadOnly();
			case SchemaType.Indexes:
				return GetIndexes(connection, schemaFilter);
			case SchemaType.ForeignKeys:
				// Foreign keys ignore the filter and are read for every schema.
				return GetForeignKeys(connection);
			case SchemaType.Procedures:
				return GetProcedures(connection, schemaFilter);
			default:
				throw new InvalidEnumArgumentException("schemaType", (int)schemaType, typeof(SchemaType));
			}
		}

		/// <summary>
		/// Every item from the base reader schema goes through UpdateColumn. Because of the cast
		/// there, each item must be a Column.
		/// </summary>
		public override IEnumerable<SchemaItem> GetSchema(IDataReader reader)
		{
			return from record in base.GetSchema(reader)
				select UpdateColumn(record);
		}

		/// <summary>
		/// Returns the item unchanged unless its size needs clamping or its type had to be
		/// replaced. Otherwise it returns a new Column that copies the other properties.
		/// </summary>
		private static SchemaItem UpdateColumn(SchemaItem item)
		{
			Column column = (Column)item;
			Type type = column.DataType;
			int providerType = column.ProviderType;
			MsSqlDbType value;
			bool flag = false;
			// A known special CLR type is exposed as object, and its provider type becomes the
			// matching MsSqlDbType.
			if (type != null && SpecialTypes.TryGetValue(column.DataType.ToString(), out value))
			{
				type = typeof(object);
				providerType = (int)value;
				flag = true;
			}
			// A column with no CLR type also becomes object, with a fixed provider type code.
			if (type == null)
			{
				type = typeof(object);
				providerType = 911;
				flag = true;
			}
			int size = column.Size;
			// The switch reads the original ProviderType, not the possibly replaced one. For
			// example, code 1 with size 100000 leaves this switch with size 8000 and yields a new
			// Column.
			switch (column.ProviderType)
			{
			case 1:
				size = Math.Min(size, 8000);
				break;
			case 3:
				size = Math.Min(size, 8000);
				break;
			case 10:
				size = Math.Min(size, 4000);
				break;
			default:
				// Nothing was clamped or replaced, so the original item is kept.
				if (!flag)
				{
					return item;
				}
				break;
			}
			return new Column(column.Name, type, size, column.IsNullable, column.IsAutoIncrement, column.IsLong)
			{
				IsReadOnly = column.IsReadOnly,
				NumericPrecision = column.NumericPrecision,
				NumericScale = column.NumericScale,
				ProviderType = providerType
			};
		}

		/// <summary>
		/// Tries the catalog rowset procedures first. If anything in that attempt throws, including
		/// GetTableType rejecting an unknown type string, it retries with a plain sys.objects
		/// query.
		/// </summary>
		private IEnumerable<SchemaItem> GetTables(DbConnection connection, SchemaFilter filter, bool withColumns)
		{
			string schema = filter?.SchemaName;
			string text = filter?.SchemaItemName;
			try
			{
				using DbCommand dbCommand = connection.CreateCommand();
				// With no item name, the schema-wide rowset is used. A null schema is bound as
				// DBNull.
				if (string.IsNullOrEmpty(text))
				{
					dbCommand.CommandText = "EXEC sp_tables_rowset;2 @TableSchema";
					CreateParameter(dbCommand, "TableSchema", schema);
				}
				else
				{
					dbCommand.CommandText = "EXEC sp_tables_rowset @TableName, @TableSchema";
					CreateParameter(dbCommand, "TableName", text);
					CreateParameter(dbCommand, "TableSchema", schema);
				}
				using DbDataReader reader = dbCommand.ExecuteReader();
				// Rows are filtered to tables and views and materialized before the reader is
				// disposed. The outer projection is lazy, so GetColumns runs only when the result
				// is enumerated.
				return (from row in (from record in reader.ReadAll()
						select new
						{
							value = record,
							type = GetTableType(record.GetString("TABLE_TYPE"))
						} into record
						where record.type == TableType.Table || record.type == TableType.View
						select new
						{
							Type = record.type,
							Schema = reader.GetString("TABLE_SCHEMA"),
							Name = reader.GetString("TABLE_NAME")
						}).ToList()
					select new
					{
						row = row,
						columns = (withColumns ? GetColumns(connection, row.Schema, row.Name, row.Type == TableType.Table) : new Column[0])
					}).Select(g => (g.row.Type != TableType.Table) ? (SchemaItem)new View(g.row.Schema, g.row.Name, g.columns) : new Table(g.row.Schema, g.row.Name, g.columns));
			}
			catch (Exception ex)
			{
				// This fallback reads the same three column names, so the same projection code
				// applies to it.
				try
				{
					using DbCommand dbCommand2 = connection.CreateCommand();
					// Builds a WHERE clause from whichever of schema and name are non-empty. For
					// example, schema only appends just the schema comparison.
					if (!string.IsNullOrEmpty(schema))
					{
						dbCommand2.CommandText = ((!string.IsNullOrEmpty(text)) ? (CRMTablesQuery + "and schema_name(t.schema_id)=@TableSchema and name=@TableName") : (CRMTablesQuery + "and schema_name(t.schema_id)=@TableSchema"));
					}
					else if (!string.IsNullOrEmpty(text))
					{
						dbCommand2.CommandText = CRMTablesQuery + "and name=@TableName";
					}
					else
					{
						dbCommand2.CommandText = CRMTablesQuery;
					}
					// Both parameters are bound every time. The chosen query text decides which of
					// them it actually references.
					CreateParameter(dbCommand2, "TableSchema", schema);
					CreateParameter(dbCommand2, "TableName", text);
					using DbDataReader reader2 = dbCommand2.ExecuteReader();
					return (from row in (from record in reader2.ReadAll()
							select new
							{
								value = record,
								type = GetTableType(record.GetString("TABLE_TYPE"))
							} into record
							where record.type == TableType.Table || record.type == TableType.View
							select new
							{
								Type = record.type,
								Schema = reader2.GetString("TABLE_SCHEMA"),
								Name = reader2.GetString("TABLE_NAME")
							}).ToList()
						select new
						{
							row = row,
							columns = (withColumns ? GetColumns(connection, row.Schema, row.Name, row.Type == TableType.Table) : new Column[0])
						}).Select(g => (g.row.Type != TableType.Table) ? (SchemaItem)new View(g.row.Schema, g.row.Name, g.columns) : new Table(g.row.Schema, g.row.Name, g.columns));
				}
				catch
				{
					// If the fallback also fails, the exception from the first attempt is the one
					// rethrown.
					throw ex;
				}
			}
		}

		/// <summary>
		/// Derives columns from the metadata of a zero-row SELECT. On any error it logs and returns
		/// an empty list, so one bad table does not stop the whole table listing.
		/// </summary>
		private IEnumerable<Column> GetColumns(DbConnection connection, string tableSchema, string tableName, bool isTable)
		{
			try
			{
				using DbCommand dbCommand = connection.CreateCommand();
				// Closing brackets are doubled so that a name containing "]" stays inside its
				// bracketed identifier.
				dbCommand.CommandText = $"SELECT TOP 0 * FROM [{tableSchema?.Replace("]", "]]")}].[{tableName?.Replace("]", "]]")}]";
				dbCommand.CommandType = System.Data.CommandType.Text;
				using DbDataReader reader = dbCommand.ExecuteReader(isTable ? CommandBehavior.KeyInfo : CommandBehavior.SchemaOnly);
				// Keeps byte[], Guid and TimeSpan columns, plus primitive-like types whose
				// TypeCode is not Object and whose provider type is not unsupported. Columns of
				// type object from UpdateColumn therefore never pass.
				return from x in GetSchema(reader).OfType<Column>()
					where x.DataType != null && (x.DataType == typeof(byte[]) || x.DataType == typeof(Guid) || x.DataType == typeof(TimeSpan) || (Type.GetTypeCode(x.DataType) != TypeCode.Object && !UnsupportedTypes.Contains((MsSqlDbType)x.ProviderType)))
					select x;
			}
			catch (Exception ex)
			{
				DiagContext.DataSourceView.TraceError("Unable to get columns for table '[{0}].[{1}]'. {2}", tableSchema, tableName, ex);
				return new Column[0];
			}
		}

		/// <summary>
		/// Reads one row per indexed column and groups the rows by index name. The primary-key and
		/// unique flags come from the first row of each group, and the schema argument is always
		/// empty.
		/// </summary>
		private static IEnumerable<SchemaItem> GetIndexes(DbConnection connection, SchemaFilter filter)
		{
			string schema = filter?.SchemaName;
			string text = filter?.SchemaItemName;
			// Only a null name selects the schema-wide query. An empty string selects the
			// per-table form.
			string commandText = ((text == null) ? "EXEC sp_indexes_rowset;2 NULL, @TableSchema" : "EXEC sp_indexes_rowset @TableName, NULL, @TableSchema");
			using DbCommand dbCommand = connection.CreateCommand();
			dbCommand.CommandText = commandText;
			CreateParameter(dbCommand, "TableSchema", schema);
			CreateParameter(dbCommand, "TableName", text);
			using DbDataReader reader = dbCommand.ExecuteReader();
			return (from row in (from record in reader.ReadAll()
					let name = record.GetString("INDEX_NAME")
					let isPrimaryKey = record.GetBoolean("PRIMARY_KEY")
					let isUnique = record.GetBoolean("UNIQUE")
					let columnName = record.GetString("COLUMN_NAME")
					select new
					{
						Name = name,
						IsPrimaryKey = isPrimaryKey,
						IsUnique = isUnique,
						ColumnName = columnName
					})
				group row by row.Name into g
				let first = g.First()
				select new Index("", g.Key, first.IsPrimaryKey, first.IsUnique, from y in g
					select new IndexedColumn(y.ColumnName))).ToList().AsReadOnly();
		}

		/// <summary>
		/// Passes DBNull for both schema parameters. Rows are grouped by constraint name, so a
		/// multi-column key becomes one ForeignKey with a relation per column pair.
		/// </summary>
		private static IEnumerable<SchemaItem> GetForeignKeys(DbConnection connection)
		{
			using DbCommand dbCommand = connection.CreateCommand();
			dbCommand.CommandText = "EXEC sp_foreign_keys_rowset;3 @PK_TableSchema, NULL, @FK_TableSchema, NULL";
			CreateParameter(dbCommand, "PK_TableSchema", null);
			CreateParameter(dbCommand, "FK_TableSchema", null);
			using DbDataReader reader = dbCommand.ExecuteReader();
			return (from row in (from record in reader.ReadAll()
					let fkName = record.GetString("FK_NAME")
					let referencedKeyName = record.GetString("PK_NAME")
					let targetTableSchema = record.GetString("FK_TABLE_SCHEMA")
					let targetTableName = record.GetString("FK_TABLE_NAME")
					let targetColumn = record.GetString("FK_COLUMN_NAME")
					let sourceTableSchema = record.GetString("PK_TABLE_SCHEMA")
					let sourceTableName = record.GetString("PK_TABLE_NAME")
					let sourceColumn = record.GetString("PK_COLUMN_NAME")
					select new
					{
						Name = fkName,
						ReferencedName = referencedKeyName,
						Source = new ColumnReference(targetTableSchema, targetTableName, targetColumn),
						Target = new ColumnReference(sourceTableSchema, sourceTableName, sourceColumn)
					})
				group row by row.Name into g
				select new ForeignKey("", g.Key, g.First().ReferencedName, from y in g
					select new ConstraintRelation(y.Source, y.Target))).ToList().AsReadOnly();
		}

		/// <summary>
		/// A non-empty catalog name is rejected. Servers whose major version is below 9 get an
		/// empty list. Otherwise a second query per procedure loads its parameters.
		/// </summary>
		private static IEnumerable<SchemaItem> GetProcedures(DbConnection connection, SchemaFilter filter)
		{
			if (filter != null && !string.IsNullOrEmpty(filter.CatalogName))
			{
				throw new NotSupportedException("CatalogName is not supported");
			}
			if (!CheckCompatibleVersion(connection.ServerVersion, 9))
			{
				return new Procedure[0];
			}
			string schema = filter?.SchemaName;
			string text = filter?.SchemaItemName;
			using DbCommand dbCommand = connection.CreateCommand();
			dbCommand.CommandText = "SELECT SCHEMA_NAME([schema_id]) AS [Schema], [name] AS [Name], [type] AS [Type]\r\n\t\t\t\t\t\t\t\t\t\t\t\t FROM sys.procedures\r\n\t\t\t\t\t\t\t\t\t\t\t\t WHERE objectproperty([object_id], 'IsProcedure') = 1 AND objectproperty([object_id], 'IsMSShipped') = 0 \r\n\t\t\t\t\t\t\t\t\t\t\t\t AND [name] NOT LIKE 'sp[_]%diagram%'";
			// Both restrictions use LIKE, so % and _ in the filter values act as wildcards.
			if (!string.IsNullOrEmpty(schema))
			{
				dbCommand.CommandText += " AND SCHEMA_NAME([schema_id]) LIKE @ProcedureSchema";
				CreateParameter(dbCommand, "ProcedureSchema", schema);
			}
			if (!string.IsNullOrEmpty(text))
			{
				dbCommand.CommandText += " AND [name] LIKE @ProcedureName";
				CreateParameter(dbCommand, "ProcedureName", text);
			}
			IEnumerable<Procedure> list;
			// The list is materialized and the reader is closed before GetParameters runs further
			// commands on the same connection.
			using (DbDataReader reader = dbCommand.ExecuteReader())
			{
				list = (from record in reader.ReadAll()
					let procedureSchema = record.GetString("Schema")
					let name = record.GetString("Name")
					let type = GetProcedureType(record.GetString("Type"))
					where type == ProcedureType.Procedure
					select new Procedure(procedureSchema, name, null, null)).ToList().AsReadOnly();
			}
			// Parameters in Output mode, which come from the Result kind, are taken as the result,
			// using the first if there are several. The others, including InOut, become inputs.
			return (from func in list
				let parameters = GetParameters(connection, func.Schema, func.Name)
				let inputs = parameters.Where((Parameter x) => x.Mode != ParameterMode.Output).ToList()
				let result = parameters.FirstOrDefault((Parameter x) => x.Mode == ParameterMode.Output)
				select new Procedure(func.Schema, func.Name, inputs, result)).ToList().AsReadOnly();
		}

		/// <summary>
		/// Compares only the text before the first dot. For example, "15.00.2000" gives 15 and
		/// returns true, while "8.00.194" gives 8 and returns false for 9. Empty or unparsable
		/// versions return true.
		/// </summary>
		private static bool CheckCompatibleVersion(string serverVersion, int minimalVersion)
		{
			if (string.IsNullOrEmpty(serverVersion))
			{
				return true;
			}
			string text = serverVersion.Split(new char[1] { '.' }, 2, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
			if (string.IsNullOrEmpty(text))
			{
				return true;
			}
			if (int.TryParse(text, out var result))
			{
				return result >= minimalVersion;
			}
			return true;
		}

		/// <summary>
		/// Any non-zero IS_NULLABLE or PARAMETER_HASDEFAULT counts as true. Null size, precision
		/// and scale columns become null, and the list is sorted by ordinal position.
		/// </summary>
		private static IList<Parameter> GetParameters(DbConnection connection, string procedureSchema, string procedureName)
		{
			using DbCommand dbCommand = connection.CreateCommand();
			dbCommand.CommandText = "EXEC sp_procedure_params_rowset @Name, NULL, @Schema";
			CreateParameter(dbCommand, "Name", procedureName);
			CreateParameter(dbCommand, "Schema", procedureSchema);
			using DbDataReader reader = dbCommand.ExecuteReader();
			return (from record in reader.ReadAll()
				let name = record.GetString("PARAMETER_NAME")
				let position = record.GetInt32("ORDINAL_POSITION")
				let kind = (ParameterKind)record.GetInt32("PARAMETER_TYPE")
				let isNullable = record.GetInt32("IS_NULLABLE") != 0
				let hasDefault = record.GetInt32("PARAMETER_HASDEFAULT") != 0
				let mode = GetParameterMode(kind)
				let size = record.IsDBNull("CHARACTER_MAXIMUM_LENGTH") ? null : (int?)record.GetInt32("CHARACTER_MAXIMUM_LENGTH")
				let precision = record.IsDBNull("NUMERIC_PRECISION") ? null : (int?)record.GetInt32("NUMERIC_PRECISION")
				let scale = record.IsDBNull("NUMERIC_SCALE") ? null : (int?)record.GetInt32("NUMERIC_SCALE")
				let nativeType = record.GetString("TYPE_NAME")
				let parameter = new Parameter(name, MapDataType(nativeType), UpdateNativeType(nativeType, size, precision, scale), mode, hasDefault, isNullable)
				select new KeyValuePair<int, Parameter>(position, parameter) into pair
				orderby pair.Key
				select pair.Value).ToList().AsReadOnly();
		}

		/// <summary>
		/// Size is checked before precision, so a type cannot receive both. float has precision but
		/// no variable scale, so precision 53 gives "float (53)". decimal with precision 18 and
		/// scale 4 gives "decimal (18, 4)".
		/// </summary>
		private static string UpdateNativeType(string type, int? size, int? precision, int? scale)
		{
			if (DataTypeMappings.IsVariableSizeType(type))
			{
				if (!size.HasValue)
				{
					throw new ArgumentException($"Size value was not provided for variable size type {type}");
				}
				// For example, nvarchar with size 5000 gives "nvarchar (max)", and char with 9000
				// gives "char (8000)". A variable-size type with no size throws instead.
				return $"{type} ({DataTypeMappings.GetSize(type, size.Value)})";
			}
			if (DataTypeMappings.IsVariablePrecisionType(type))
			{
				if (!precision.HasValue)
				{
					throw new ArgumentException($"Precision value was not provided for variable precision type {type}");
				}
				int precision2 = DataTypeMappings.GetPrecision(type, precision.Value);
				if (!DataTypeMappings.IsVariableScaleType(type))
				{
					return $"{type} ({precision2})";
				}
				if (!scale.HasValue)
				{
					throw new ArgumentException($"Scale value was not provided for variable scale type {type}");
				}
				return $"{type} ({precision2}, {DataTypeMappings.GetScale(type, precision2, scale.Value)})";
			}
			return type;
		}

		/// <summary>
		/// Only the two listed kinds change the mode. Every other value, including unknown ones, is
		/// treated as Input.
		/// </summary>
		private static ParameterMode GetParameterMode(ParameterKind kind)
		{
			switch (kind)
			{
			case ParameterKind.InOut:
				return ParameterMode.InOut;
			case ParameterKind.Result:
				return ParameterMode.Output;
			default:
				return ParameterMode.Input;
			}
		}

		/// <summary>
		/// Null, empty or unlisted native names map to object rather than failing.
		/// </summary>
		private static Type MapDataType(string nativeDataType)
		{
			if (string.IsNullOrEmpty(nativeDataType))
			{
				return typeof(object);
			}
			return DataTypeMappings.GetMappedType(nativeDataType) ?? typeof(object);
		}

		/// <summary>
		/// A null value is bound as DBNull.Value, so an optional filter reaches the server as SQL
		/// NULL.
		/// </summary>
		private static void CreateParameter(IDbCommand command, string name, string value)
		{
			IDbDataParameter dbDataParameter = command.CreateParameter();
			dbDataParameter.ParameterName = name;
			dbDataParameter.Value = ((value == null) ? DBNull.Value : value);
			command.Parameters.Add(dbDataParameter);
		}

		/// <summary>
		/// Case-insensitive through ToUpperInvariant. Unknown strings throw, and inside GetTables
		/// that switches to the fallback query.
		/// </summary>
		private static TableType GetTableType(string value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			switch (value.ToUpperInvariant())
			{
			case "TABLE":
			case "BASE TABLE":
			case "USER":
				return TableType.Table;
			case "VIEW":
				return TableType.View;
			case "SYNONYM":
			case "SYSTEM TABLE":
				return TableType.SystemTable;
			case "ACCESS TABLE":
				return TableType.SystemTable;
			case "SYSTEM VIEW":
				return TableType.SystemView;
			default:
				throw new ArgumentException($"Unsupported table type {value}.");
			}
		}

		/// <summary>
		/// The codes are matched including their trailing space, so the trimmed forms return
		/// Unknown.
		/// </summary>
		private static ProcedureType GetProcedureType(string value)
		{
			switch (value)
			{
			case "P ":
				return ProcedureType.Procedure;
			case "F ":
				return ProcedureType.Function;
			default:
				return ProcedureType.Unknown;
			}
		}
	}
}
