/*
 * Builds and extends a relational data source view from the live database schema. Generate and
 * Regenerate open a connection from the data source and read tables, columns, unique indexes and
 * foreign keys into a private Cache, which indexes them by schema, table and name. Populate then
 * copies the cached tables and foreign keys into the view and runs each registered tool.
 * GenerateUnits instead sends each unit description to a handler that builds one table, logical
 * table, procedure table, column or relation on its own connection. The retrieval steps share the
 * _connection field and the cache, so tables and columns must be cached before unique constraints,
 * and those before foreign keys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.RelationalProvider.Generation.DataSourceViewTools;
using GrapeCity.DataModel.RelationalProvider.Querying;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Data.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using Column = GrapeCity.DataModel.RelationalProvider.Definition.Column;
using Table = GrapeCity.DataModel.RelationalProvider.Definition.Table;
using UniqueConstraint = GrapeCity.DataModel.RelationalProvider.Definition.UniqueConstraint;
using ForeignKeyConstraint = GrapeCity.DataModel.RelationalProvider.Definition.ForeignKeyConstraint;
using IDbConnection = GrapeCity.DataModel.SemanticModeling.Data.IDbConnection;
using CommandType = GrapeCity.DataModel.SemanticModeling.Data.CommandType;
using CommandBehavior = GrapeCity.DataModel.SemanticModeling.Data.CommandBehavior;
using SchemaType = GrapeCity.DataModel.SemanticModeling.Data.SchemaType;
using Index = GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.Index;

namespace GrapeCity.DataModel.RelationalProvider.Generation
{
	/// <summary>
	/// Implements IDataSourceViewGenerator. An instance keeps retrieval state in _cache and
	/// _connection, and both are reset at the start of each schema read, so one instance serves one
	/// generation at a time.
	/// </summary>
	internal class RelationalDataSourceViewGenerator : IDataSourceViewGenerator
	{
		/// <summary>
		/// Trace format for item failures: {0} names the item, such as "table dbo.Orders", and {1}
		/// is the caught exception.
		/// </summary>
		private const string GenerationError = "Generation failed for the {0}: {1}";
		/// <summary>
		/// Trace format used when a tool's Run throws: {0} is the tool type and {1} the exception.
		/// The failure is logged and the remaining tools still run.
		/// </summary>
		private const string GenerationToolError = "The {0} generation tool failed: {1}";

		/// <summary>
		/// Registered tools, run in list order after every Populate and GenerateUnits call.
		/// </summary>
		private readonly List<IDataSourceViewGeneratorTool> _tools;
		/// <summary>
		/// Schema items found during the current retrieval; cleared at the start of
		/// RetrieveDataBaseSchema and UpdateDataBaseSchema.
		/// </summary>
		private readonly Cache _cache;

		/// <summary>
		/// Connection used by the retrieval helpers. RetrieveDataBaseSchema or UpdateDataBaseSchema
		/// assigns and opens it and closes it in a finally block, so RetrieveTables,
		/// RetrieveUniqueConstraints and RetrieveForeignKeyConstraints work only while one of those
		/// is running.
		/// </summary>
		private IDbConnection _connection;
		private bool _findRelations = true;

		internal RelationalDataSourceViewGenerator()
		{
			_tools = new List<IDataSourceViewGeneratorTool>();
			_cache = new Cache();
		}

		/// <summary>
		/// When set, overrides the timeout of every command this class creates and is passed to
		/// GetData for procedure and column schema reads; when null each command's own timeout is
		/// left unchanged.
		/// </summary>
		public int? CommandTimeout { get; set; }

		/// <summary>
		/// Returns the live list, so tools added through this collection are the ones
		/// InitializedTools yields.
		/// </summary>
		public ICollection<IDataSourceViewGeneratorTool> Tools
		{
			get { return this._tools; }
		}

		/// <summary>
		/// Creates a new view named after the data source, backed by an invariant-culture DataSet.
		/// A null or empty name list means no restriction, so every table and foreign key in the
		/// schema is read. Otherwise the names are parsed into DbTableName values, and only
		/// matching tables, plus foreign keys touching them, are read. Schema errors surface as
		/// GenerationException from RetrieveDataBaseSchema.
		/// </summary>
		public DataSourceView Generate(DataSource dataSource, params string[] names)
		{
			var dsv = new RelationalDataSourceView(new DataSet(dataSource.Name)
			{
				Locale = CultureInfo.InvariantCulture
			})
			{ Name = dataSource.Name };
			dsv.DataSources.Add(dataSource);
			this.RetrieveDataBaseSchema(dataSource, names == null || names.Length == 0 ? null : ResolveTableNames(names));
			this.Populate(dsv);
			return dsv;
		}

		/// <summary>
		/// Parses each name with DbTableName.ParseFromTableName. A null sequence gives null, which
		/// RetrieveTables and RetrieveForeignKeyConstraints treat as no restriction.
		/// </summary>
		private static DbTableName[] ResolveTableNames(IEnumerable<string> restrictions)
		{
			return restrictions?.Select(DbTableName.ParseFromTableName).ToArray();
		}

		/// <summary>
		/// Rebuilds the view's physical tables for the given names. Non-logical tables whose
		/// FullTableName matches a name are kept as objects and re-registered in the cache, while
		/// names with no such table are read fresh from the database. The view's tables and
		/// relations are cleared and Populate adds back only cached tables, so the view ends up
		/// holding just the named tables and the foreign keys among them. The first data source in
		/// the view supplies the connection.
		/// </summary>
		public DataSourceView Regenerate(DataSourceView dataSourceView, params string[] names)
		{
			var dsv = (RelationalDataSourceView)dataSourceView;
			var restrictingTableNames = ResolveTableNames(names);
			// Pairs each non-logical table with each restricting name and keeps the tables equal
			// to at least one name; logical tables are never carried over.
			var caughtTables =
				dsv.Tables.Where(table => !(table is LogicalTable))
					.SelectMany(
						table => restrictingTableNames,
						(table, tableName) => new { table, tableName })
					.Where(@t => @t.tableName.Equals(@t.table.FullTableName))
					.Select(@t => @t.table)
					.ToArray();
			// Populate only adds, so the old tables and relations must be removed first or the
			// kept tables would be added again.
			ClearDataSourceView(dsv);
			this.UpdateDataBaseSchema(dataSourceView.DataSources.First(), restrictingTableNames, caughtTables);
			this.Populate(dsv);
			return dsv;
		}

		public DataSourceView GenerateUnits(DataSourceView dataSourceView, IEnumerable<IDataSourceViewUnitDescription> unitDescriptions)
		{
			if (unitDescriptions == null)
				throw new ArgumentNullException(nameof(unitDescriptions));

			var createHandlers = new Dictionary<Type, Action<RelationalDataSourceView, IDataSourceViewUnitDescription>>
			{
				{ typeof (TableDescription), this.CreateTable },
				{ typeof (ViewDescription), this.CreateTable },
				{ typeof (LogicalTableDescription), this.CreateLogicalTable },
				{ typeof (RelationDescription), CreateRelation },
				{ typeof (LogicalRelationDescription), CreateRelation },
				{ typeof (ColumnDescription), this.CreateColumn },
				{ typeof (LogicalColumnDescription), this.CreateLogicalColumn },
				{ typeof (ProcedureDescription), this.CreateProcedureTable },
				{ typeof (ProcedureColumnDescription), this.CreateProcedureColumn }
			};

			foreach (var unitDescription in unitDescriptions)
			{
				Action<RelationalDataSourceView, IDataSourceViewUnitDescription> handler;
				if (createHandlers.TryGetValue(unitDescription.GetType(), out handler))
					handler((RelationalDataSourceView) dataSourceView, unitDescription);
			}

			foreach (var tool in this.InitializedTools)
			{
				try
				{
					tool.Run(dataSourceView);
				}
				catch (Exception ex)
				{
					DiagContext.DataSourceView.TraceError(GenerationToolError, tool.GetType(), ex);
				}
			}

			return dataSourceView;
		}

		private static void ClearDataSourceView(RelationalDataSourceView dsv)
		{
			dsv.Relations.Clear();
			dsv.Tables.Clear();
		}

		/// <summary>
		/// Opens a connection, reads tables (with their columns and unique constraints), then
		/// foreign keys, and closes the connection in every case. The order is required because
		/// foreign keys are resolved against tables, columns and unique constraints already in the
		/// cache. Any exception escaping these steps, including one from Open, is wrapped in
		/// GenerationException; per-item errors inside the steps are only traced.
		/// </summary>
		private void RetrieveDataBaseSchema(
			DataSource dataSource,
			DbTableName[] tableNames)
		{
			this._cache.Clear();
			this._connection = dataSource.CreateConnection();
			try
			{
				this._connection.Open();
				this.RetrieveTables(tableNames);
				this.RetrieveForeignKeyConstraints(tableNames);
			}
			catch (Exception ex)
			{
				throw new GenerationException("Unable to generate data source view.", ex);
			}
			finally
			{
				this._connection.Close();
			}
		}

		/// <summary>
		/// Regenerate's variant of RetrieveDataBaseSchema. tables holds the existing view tables
		/// that match restrictingTableNames. Only names not covered by them are read from the
		/// database, and the existing tables go back into the cache with their columns and unique
		/// constraints so foreign-key resolution can find them. Example: names dbo.A and dbo.B with
		/// dbo.A already in the view reads only dbo.B, caches the existing dbo.A, then resolves
		/// foreign keys touching either.
		/// </summary>
		private void UpdateDataBaseSchema(
			DataSource dataSource,
			DbTableName[] restrictingTableNames,
			params Table[] tables)
		{
			this._cache.Clear();
			this._connection = dataSource.CreateConnection();
			try
			{
				this._connection.Open();

				// With no existing tables every restricting name is new; otherwise GetNewTables
				// drops the names already represented.
				var newTables = tables.Length == 0
									? restrictingTableNames
									: GetNewTables(tables, restrictingTableNames);
				if (newTables.Length != 0)
					this.RetrieveTables(newTables);

				if (tables.Length != 0)
					this.FillHashes(tables);

				// An empty name list skips foreign-key retrieval entirely, so the rebuilt view
				// gets no relations.
				if (restrictingTableNames.Length != 0)
					this.RetrieveForeignKeyConstraints(restrictingTableNames);
			}
			catch (Exception ex)
			{
				throw new GenerationException("Unable to generate data source view.", ex);
			}
			finally
			{
				this._connection.Close();
			}
		}

		/// <summary>
		/// Copies the cached tables into the view, wraps each cached foreign key constraint in a
		/// Relation, then runs every tool. Tables go in before the relations built from their
		/// constraints. A tool that throws is traced and does not stop the rest.
		/// </summary>
		private void Populate(RelationalDataSourceView dsv)
		{
			foreach (var table in this._cache.Tables)
				dsv.Tables.Add(table);

			foreach (var constraint in this._cache.ForeignKeys)
				dsv.Relations.Add(new Relation(constraint));

			foreach (var tool in this.InitializedTools)
			{
				try
				{
					tool.Run(dsv);
				}
				catch (Exception ex)
				{
					DiagContext.DataSourceView.TraceError(GenerationToolError, tool.GetType(), ex);
				}
			}
		}

		/// <summary>
		/// Yields the registered tools lazily in list order. Just before it is yielded, each
		/// StatisticsProvider gets a fresh RelationalDataSourceViewProvider over this generator as
		/// both its DbProviderFactory and its BindingFactory. Every enumeration therefore rewires
		/// it, and other tools pass through unchanged.
		/// </summary>
		private IEnumerable<IDataSourceViewGeneratorTool> InitializedTools
		{
			get
			{
				foreach (var tool in this._tools)
				{
					var statisticsProvider = tool as DataSourceViewTools.StatisticsProvider;
					if (statisticsProvider != null)
					{
						var dataSourceViewProvider = new RelationalDataSourceViewProvider(this);
						statisticsProvider.DbProviderFactory = dataSourceViewProvider;
						statisticsProvider.BindingFactory = dataSourceViewProvider;
					}

					yield return tool;
				}
			}
		}

		/// <summary>
		/// Registers existing tables, their columns and their unique constraints in the cache, so
		/// RetrieveForeignKeyConstraints can resolve keys against tables that were not re-read.
		/// Unique constraints are keyed by DbConstraintName, which is the name foreign keys look up
		/// through ReferencedKeyName.
		/// </summary>
		private void FillHashes(IEnumerable<Table> tables)
		{
			foreach (var table in tables)
			{
				this._cache.Add(table);

				foreach (var column in table.Columns)
					this._cache.Add(column);

				foreach (var constraint in table.UniqueConstraints)
					this._cache.Add(constraint);
			}
		}

		/// <summary>
		/// Returns the names that equal no table's FullTableName, in input order. Example: names
		/// [dbo.A, dbo.B] and tables [dbo.A] give [dbo.B]. The inner loop checks every table even
		/// after a match.
		/// </summary>
		private static DbTableName[] GetNewTables(IEnumerable<Table> tables, IEnumerable<DbTableName> dbTableNames)
		{
			var res = new List<DbTableName>();
			foreach (var dbTableName in dbTableNames)
			{
				var isNew = false;
				foreach (var table in tables)
				{
					if (dbTableName.Equals(table.FullTableName))
						isNew = true;
				}

				if (!isNew)
					res.Add(dbTableName);
			}

			return res.ToArray();
		}

		/// <summary>
		/// Reads the full table list once and keeps the tables whose schema and name match a
		/// restriction, or all of them when tableNames is null. Each kept item becomes a Table over
		/// a new invariant-culture DataTable. The table is cached before its columns and unique
		/// constraints are read, because RetrieveColumns registers columns against it and
		/// RetrieveUniqueConstraints looks them up. A failure for one table is traced and the loop
		/// moves on, leaving whatever was cached for that table so far.
		/// </summary>
		private void RetrieveTables(IEnumerable<DbTableName> tableNames)
		{
			var tables = this._connection.GetDataSourceSchema(SchemaType.Tables);
			Func<TableItem, bool> restriction =
				table => true;

			if (tableNames != null)
				restriction =
					table => tableNames.Any(
						tableName => tableName.Equals(new DbTableName(table.Schema, table.Name)));

			// Joins schema and table with an underscore: schema dbo and name Orders give
			// dbo_Orders, and a null or empty schema gives just Orders.
			Func<string, string, DataTable> makeDataTable =
				(name, schema) =>
					new DataTable(string.IsNullOrEmpty(schema) ? name : schema + "_" + name)
					{
						Locale = CultureInfo.InvariantCulture
					};

			foreach (var table in tables.OfType<TableItem>().Where(restriction))
			{
				var schema = table.Schema;
				var name = table.Name;
				// Items of the relational-model Table type become TableType.Table; any other
				// TableItem is treated as a view.
				var type = table is SemanticModeling.RelationalModel.Definition.Table ? TableType.Table : TableType.View;

				try
				{
					var t = new Table(makeDataTable(name, schema))
					{
						Type = type,
						DbSchemaName = schema,
						DbTableName = name,
						FriendlyName = name,
						Description = table.Description
					};

					this._cache.Add(t);
					this.RetrieveColumns(t, table.Columns);
					this.RetrieveUniqueConstraints(t);
				}
				catch (Exception ex)
				{
					DiagContext.DataSourceView.TraceError(GenerationError, string.Format("table {0}.{1}", schema, name), ex);
				}
			}
		}

		/// <summary>
		/// Handler for TableDescription and ViewDescription units. Builds the table with the same
		/// schema_name naming as RetrieveTables, then reads that table's schema through a filtered
		/// lookup on a connection from the description's data source. Columns use ColumnBuilder's
		/// non-procedure rules, so columns of unknown or object type are dropped. The table is
		/// added to the view only after the connection is closed and no error occurred; any
		/// failure, including a missing schema, is rethrown as GenerationException.
		/// </summary>
		private void CreateTable(RelationalDataSourceView dsv, IDataSourceViewUnitDescription description)
		{
			var tableDescription = (TableDescription)description;

			var name = string.IsNullOrEmpty(tableDescription.SchemaName)
							? tableDescription.TableName
							: tableDescription.SchemaName + "_" + tableDescription.TableName;
			var type = description is ViewDescription ? TableType.View : TableType.Table;

			var newTable = new Table(new DataTable(name))
			{
				Type = type,
				FriendlyName = tableDescription.TableName,
				DbSchemaName = tableDescription.SchemaName,
				DbTableName = tableDescription.TableName,
				Description = tableDescription.Description,
			};

			var connection = dsv.DataSources.Find(tableDescription.DataSource).CreateConnection();
			try
			{
				connection.Open();

				var schema = connection.GetDataSourceSchema(SchemaType.Tables, new SchemaFilter(newTable.DbSchemaName, newTable.DbTableName));
				// The filter narrows the result to this table; only the first item is used, and it
				// must be a TableItem.
				var tableSchema = schema.FirstOrDefault() as TableItem;
				if (tableSchema == null)
					throw new GenerationException("Unable to create table. Cannot retrieve schema for this table.");

				foreach (var columnSchema in tableSchema.Columns)
				{
					var column = ColumnBuilder.CreateColumn(columnSchema, false);
					if (column != null)
						newTable.Columns.Add(column);
				}
			}
			catch (Exception ex)
			{
				throw new GenerationException("Unable to create table.", ex);
			}
			finally
			{
				connection.Close();
			}

			dsv.Tables.Add(newTable);
		}

		/// <summary>
		/// Handler for LogicalTableDescription units, which define a table by a SQL query.
		/// VerifyNested first proves the query runs both on its own and wrapped by the command
		/// builder. The query is then executed with SchemaOnly, and each reported column becomes a
		/// column of the table. The table is added only on success, and every failure is rethrown
		/// as GenerationException.
		/// </summary>
		private void CreateLogicalTable(RelationalDataSourceView dsv, IDataSourceViewUnitDescription description)
		{
			var logicalTableDescription = (LogicalTableDescription)description;

			var tableName = string.IsNullOrEmpty(logicalTableDescription.SchemaName)
								? logicalTableDescription.TableName
								: logicalTableDescription.SchemaName + "_" + logicalTableDescription.TableName;
			var logicalTable = new LogicalTable(new DataTable(tableName))
			{
				QueryText = logicalTableDescription.Query,
				DbSchemaName = logicalTableDescription.SchemaName,
				DbTableName = logicalTableDescription.TableName,
				Description = logicalTableDescription.Description,
			};

			var dataSource = dsv.DataSources.Find(logicalTableDescription.DataSource);
			var connection = dataSource.CreateConnection();
			try
			{
				connection.Open();
				this.VerifyNested(dsv, connection, logicalTable);

				using (var command = connection.CreateCommand())
				{
					command.CommandText = logicalTable.QueryText;
					command.CommandType = CommandType.Text;
					if (this.CommandTimeout.HasValue)
						command.CommandTimeout = this.CommandTimeout.Value;

					// SchemaOnly asks for column metadata, so the query's result shape is learned
					// without fetching rows.
					using (var reader = command.ExecuteReader(CommandBehavior.SchemaOnly))
					{
						foreach (var columnSchema in reader.GetSchema().OfType<SemanticModeling.RelationalModel.Definition.Column>())
						{
							var column = ColumnBuilder.CreateColumn(columnSchema, false);
							if (column != null)
								logicalTable.Columns.Add(column);
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new GenerationException("Unable to create logical table.", ex);
			}
			finally
			{
				connection.Close();
			}

			dsv.Tables.Add(logicalTable);
		}

		/// <summary>
		/// Handler for ProcedureDescription units. A first connection, disposed by its using block,
		/// reads the procedure's parameters from the StoredProcedures schema. The description's
		/// GetData with the Schema behavior then reports the result columns. Columns use
		/// ColumnBuilder's procedure rules, so a column with no data type fails the whole call
		/// instead of being skipped. The table is added only if every step succeeds.
		/// </summary>
		private void CreateProcedureTable(RelationalDataSourceView dsv, IDataSourceViewUnitDescription description)
		{
			var procedureDescription = (ProcedureDescription)description;

			var name = string.IsNullOrEmpty(procedureDescription.SchemaName)
				? procedureDescription.TableName
				: procedureDescription.SchemaName + "_" + procedureDescription.TableName;
			var procedureTable = new StoredProcedureTable(new DataTable(name))
			{
				DbSchemaName = procedureDescription.SchemaName,
				DbTableName = procedureDescription.TableName
			};

			var dataSource = dsv.DataSources.Find(procedureDescription.DataSource);
			try
			{
				// Create Stored Procedure Parameters
				using (var schemaConnection = dataSource.CreateConnection())
				{
					schemaConnection.Open();
					var schema = schemaConnection.GetDataSourceSchema(
						SchemaType.StoredProcedures,
						new SchemaFilter(procedureDescription.SchemaName, procedureDescription.TableName));
					var procedureSchema = schema.OfType<Procedure>().FirstOrDefault();
					if (procedureSchema == null)
						throw new GenerationException("Cannot retrieve procedure schema");
					foreach (var procedureSchemaParameter in procedureSchema.Parameters)
					{
						procedureTable.Parameters.Add(new FunctionParameter(procedureSchemaParameter.Name, procedureSchemaParameter.DataType, procedureSchemaParameter.NativeDataType));
					}
				}

				using (var reader = procedureDescription.GetData(dsv, GetDataBehavior.Schema, this.CommandTimeout))
				{
					foreach (var columnSchema in reader.GetSchema().OfType<SemanticModeling.RelationalModel.Definition.Column>())
					{
						var column = ColumnBuilder.CreateColumn(columnSchema, true);
						if (column != null)
							procedureTable.Columns.Add(column);
					}
				}
			}
			catch (Exception ex)
			{
				throw new GenerationException("Unable to create procedure table.", ex);
			}

			dsv.Tables.Add(procedureTable);
		}

		/// <summary>
		/// Adds one column to an existing procedure table. A ProcedureDescription is rebuilt from
		/// the table's database names and the description's parameters, and the procedure's schema
		/// is read. The column whose name equals ColumnName exactly (case-sensitive) is built with
		/// the procedure rules. If no column has that name, nothing is added and no error is
		/// raised.
		/// </summary>
		private void CreateProcedureColumn(RelationalDataSourceView dataSourceView, IDataSourceViewUnitDescription description)
		{
			if (dataSourceView == null)
				throw new ArgumentNullException(nameof(dataSourceView));
			if (description == null)
				throw new ArgumentNullException(nameof(description));
			var columnDescription = (ProcedureColumnDescription)description;

			try
			{
				var table = columnDescription.Table;
				var procedureDescription = new ProcedureDescription(
					description.DataSource,
					table.DbTableName,
					table.DbSchemaName,
					columnDescription.Parameters);
				using (var reader = procedureDescription.GetData(dataSourceView, GetDataBehavior.Schema, this.CommandTimeout))
				{
					var columnSchema = reader.GetSchema().OfType<SemanticModeling.RelationalModel.Definition.Column>().FirstOrDefault(x => x.Name == columnDescription.ColumnName);
					if (columnSchema != null)
					{
						var column = ColumnBuilder.CreateColumn(columnSchema, true);
						if (column != null)
							table.Columns.Add(column);
					}
				}
			}
			catch (Exception ex)
			{
				throw new GenerationException("Unable to create procedure column.", ex);
			}
		}

		/// <summary>
		/// Runs the logical table's SQL as is, then the SQL the command builder generates with the
		/// table as root of a query tree, reading at most one row each time. A SqlClient
		/// SqlException from the generated query becomes a SemanticModelingException with
		/// GoodSqlIncorrectForQuery, since the raw SQL already worked. An error in the raw query,
		/// or any other exception type, propagates unchanged.
		/// </summary>
		internal void VerifyNested(DataSourceView dsv, IDbConnection connection, LogicalTable logicalTable)
		{
			// Make sure that the default SQL is workable
			this.ExecuteSingleRowRead(connection, logicalTable.QueryText);

			try
			{
				var queries = new[]
				{
					new SqlTree
					{
						Root = new SqlNode(logicalTable, true),
						DiscourageDistinct = true
					}
				};

				var command = ((ISqlCommandBuilder)new RelationalDataSourceViewProvider(this).CreateCommandBuilder(null, dsv)).BuildQuery(queries);
				var commandText = command.Query;
				// Make sure that we can execute the calculated SQL
				this.ExecuteSingleRowRead(connection, commandText);
			}
			catch (Microsoft.Data.SqlClient.SqlException ex)
			{
				throw new SemanticModeling.SemanticModelingException(ValidationMessages.GoodSqlIncorrectForQuery, ex);
			}
		}

		/// <summary>
		/// Executes commandText with SingleRow and reads once, which proves the statement runs
		/// while fetching at most one row. The result is discarded, and exceptions propagate to the
		/// caller.
		/// </summary>
		private void ExecuteSingleRowRead(IDbConnection connection, string commandText)
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandText = commandText;
				command.CommandType = CommandType.Text;
				if (this.CommandTimeout.HasValue)
					command.CommandTimeout = this.CommandTimeout.Value;

				using (var reader = command.ExecuteReader(CommandBehavior.SingleRow))
					reader.Read();
			}
		}

		/// <summary>
		/// Builds a column for each schema column and adds it to both the table and the cache,
		/// keyed by DbColumnName. Columns that ColumnBuilder rejects (null or object type) are
		/// silently skipped, which later marks any unique index over them as system in
		/// RetrieveUniqueConstraints. A failing column is traced and the rest are still processed.
		/// </summary>
		private void RetrieveColumns(Table table, IEnumerable<SemanticModeling.RelationalModel.Definition.Column> columnsDefinitions)
		{
			foreach (var columnSchema in columnsDefinitions)
			{
				try
				{
					var column = ColumnBuilder.CreateColumn(columnSchema, false);
					if (column != null)
					{
						table.Columns.Add(column);
						this._cache.Add(column);
					}
				}
				catch (Exception ex)
				{
					DiagContext.DataSourceView.TraceError(GenerationError, string.Format("column {0}.{1}", table, columnSchema.Name), ex);
				}
			}
		}

		// Try get column schema from command (generate calculated column)
		private void CreateLogicalColumn(RelationalDataSourceView dataSourceView, IDataSourceViewUnitDescription description)
		{
			// Handler for LogicalColumnDescription units: adds an expression column to an existing
			// table. VerifyColumn checks the expression inside a generated query. The first schema
			// column of GetColumnQuery's single-row result then supplies nullability, read-only,
			// auto-increment, type and size. If the reader reports no columns, those properties
			// keep their initial values. The column joins the table only after success, and errors
			// become GenerationException.
			var logicalColumnDescription = (LogicalColumnDescription)description;
			var logicalTable = logicalColumnDescription.Table;
			var logicalColumn = new LogicalColumn(logicalColumnDescription.ColumnName)
			{
				ColumnType = ColumnType.Expression,
				ExpressionText = logicalColumnDescription.Expression,
				DateTimeMode = DateTimeMode.Default,
				DbColumnName = logicalColumnDescription.ColumnName,
				FriendlyName = logicalColumnDescription.ColumnName,
				Description = logicalColumnDescription.Description,
			};

			var dataSource = dataSourceView.DataSources.Find(logicalColumnDescription.DataSource);
			var connection = dataSource.CreateConnection();
			try
			{
				connection.Open();
				this.VerifyColumn(dataSourceView, connection, logicalTable, logicalColumn);

				using (var command = connection.CreateCommand())
				{
					command.CommandText = this.GetColumnQuery(dataSourceView, logicalTable, logicalColumn);
					command.CommandType = CommandType.Text;
					if (this.CommandTimeout.HasValue)
						command.CommandTimeout = this.CommandTimeout.Value;

					using (var reader = command.ExecuteReader(CommandBehavior.SingleRow))
					{
						var columnSchema = reader.GetSchema().OfType<SemanticModeling.RelationalModel.Definition.Column>().FirstOrDefault();
						if (columnSchema != null)
						{
							logicalColumn.IsNullable = columnSchema.IsNullable;
							logicalColumn.IsReadOnly = columnSchema.IsReadOnly;
							logicalColumn.AutoIncrement = columnSchema.IsAutoIncrement;
							logicalColumn.Type = columnSchema.DataType;
							logicalColumn.Size = columnSchema.Size;
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new GenerationException("Unable to create logical column.", ex);
			}
			finally
			{
				connection.Close();
			}

			logicalTable.Columns.Add(logicalColumn);
		}

		/// <summary>
		/// Handler for ColumnDescription units: adds one database column to an existing table. A
		/// TableDescription is rebuilt from the table's names and its schema is read through
		/// GetData with the Schema behavior. The column named exactly ColumnName is built with
		/// isUsedInStoredProcedure true, so a missing data type throws and the provider type code
		/// is copied. A name that matches no column adds nothing and raises no error.
		/// </summary>
		private void CreateColumn(RelationalDataSourceView dataSourceView, IDataSourceViewUnitDescription description)
		{
			if (dataSourceView == null)
				throw new ArgumentNullException(nameof(dataSourceView));
			if (description == null)
				throw new ArgumentNullException(nameof(description));
			var columnDescription = (ColumnDescription)description;
			var table = columnDescription.Table;
			var tableDescription = new TableDescription(
				description.DataSource,
				table.DbTableName,
				table.DbSchemaName,
				table.Description);

			try
			{
				using (var reader = tableDescription.GetData(dataSourceView, GetDataBehavior.Schema, this.CommandTimeout))
				{
					var columnSchema = reader.GetSchema().OfType<SemanticModeling.RelationalModel.Definition.Column>().FirstOrDefault(x => x.Name == columnDescription.ColumnName);
					if (columnSchema != null)
					{
						var column = ColumnBuilder.CreateColumn(columnSchema, true);
						if (column != null)
							table.Columns.Add(column);
					}
				}
			}
			catch (Exception ex)
			{
				throw new GenerationException("Unable to create column.", ex);
			}
		}

		/// <summary>
		/// Builds a query over table that selects column plus one anchor column, namely the first
		/// primary-key column or, without a primary key, the first table column. It runs the query
		/// SchemaOnly and discards the schema, so only a build or execution error matters. The
		/// table must have at least one column when it has no primary key.
		/// </summary>
		internal void VerifyColumn(DataSourceView dataSourceView, IDbConnection connection, Table table, Column column)
		{
			var provider = new RelationalDataSourceViewProvider(this);
			var commandBuilder = (ISqlCommandBuilder)provider.CreateCommandBuilder(null, dataSourceView);
			var queries = new[]
			{
				new SqlTree
				{
					Root = new SqlNode(table, true),
					DiscourageDistinct = true
				}
			};

			queries[0].Root.Fields.Add(new SqlColumn(column.FriendlyName, true, column));
			// to protect us from nonExisting columns
			if (table.PrimaryKey != null && table.PrimaryKey.Columns.Count > 0)
			{
				var columnPriKey = table.PrimaryKey.Columns[0];
				queries[0].Root.Fields.Add(new SqlColumn(columnPriKey.FriendlyName, true, columnPriKey));
			}
			else
			{
				var column0 = table.Columns[0];
				queries[0].Root.Fields.Add(new SqlColumn(column0.FriendlyName, true, column0));
			}

			using (var command = connection.CreateCommand())
			{
				command.CommandText = commandBuilder.BuildQuery(queries).Query;
				command.CommandType = CommandType.Text;
				if (this.CommandTimeout.HasValue)
					command.CommandTimeout = this.CommandTimeout.Value;

				using (var reader = command.ExecuteReader(CommandBehavior.SchemaOnly))
					reader.GetSchema();
			}
		}

		/// <summary>
		/// Returns the builder's SQL for a query over table that selects only column;
		/// CreateLogicalColumn runs it to learn the column's result type.
		/// </summary>
		internal string GetColumnQuery(DataSourceView dataSourceView, Table table, Column column)
		{
			var provider = new RelationalDataSourceViewProvider(this);
			var commandBuilder = (ISqlCommandBuilder)provider.CreateCommandBuilder(null, dataSourceView);

			var queries = new[]
			{
				new SqlTree
				{
					Root = new SqlNode(table, true),
					DiscourageDistinct = true
				}
			};

			queries[0].Root.Fields.Add(new SqlColumn(column.FriendlyName, true, column));
			return commandBuilder.BuildQuery(queries).Query;
		}

		/// <summary>
		/// Handler for RelationDescription and LogicalRelationDescription units. Rejects empty or
		/// unequal column lists and duplicate relation names, then checks that paired columns share
		/// a data type. The DataRelation takes the target columns as its parent columns and the
		/// source columns as its child columns. A logical description also carries its description
		/// text and builder name into a LogicalRelation.
		/// </summary>
		private static void CreateRelation(RelationalDataSourceView dataSourceView, IDataSourceViewUnitDescription description)
		{
			var relationDescription = (RelationDescription)description;

			if (dataSourceView == null)
				throw new ArgumentNullException(nameof(dataSourceView));

			if (relationDescription == null)
				throw new ArgumentNullException(nameof(description));

			if (relationDescription.SourceColumns.Count == 0 || relationDescription.TargetColumns.Count == 0)
				throw new GenerationException("A count of source and target columns must be greater then zero.");

			if (relationDescription.SourceColumns.Count != relationDescription.TargetColumns.Count)
				throw new GenerationException("A count of source columns must be equal to a count of target columns.");

			if (dataSourceView.Relations.Contains(relationDescription.RelationName))
				throw new GenerationException("The relation with the same name already exists.");

			var sourceDataColumns = relationDescription.SourceColumns.Select(x => x.DataColumn).ToArray();
			var targetDataColumns = relationDescription.TargetColumns.Select(x => x.DataColumn).ToArray();

			CheckRelationColumnsType(sourceDataColumns, targetDataColumns);

			var relation = new DataRelation(relationDescription.RelationName, targetDataColumns, sourceDataColumns);
			if (description is LogicalRelationDescription)
			{
				dataSourceView.Relations.Add(new LogicalRelation(dataSourceView, relation)
				{
					Description = relationDescription.Description,
					RelationBuilder = ((LogicalRelationDescription)relationDescription).BuilderName 
				});
			}
			else
				dataSourceView.Relations.Add(new Relation(dataSourceView, relation));
		}

		/// <summary>
		/// Compares data types position by position, relying on CreateRelation having checked that
		/// the counts are equal. Example: source types [int, string] against target [int, int] pass
		/// index 0 and throw at index 1, naming both columns and types. Types must be identical, so
		/// int against long also fails.
		/// </summary>
		private static void CheckRelationColumnsType(IList<DataColumn> sourceDataColumns, IList<DataColumn> targetDataColumns)
		{
			var numberGoodColumns = sourceDataColumns.Count;
			for (var i = 0; i < numberGoodColumns; i++)
			{
				if (sourceDataColumns[i].DataType != targetDataColumns[i].DataType)
					throw new GenerationException(
						string.Format("The source column {0} type ({2}) mismatches target column {1} type ({3}).",
										  sourceDataColumns[i].ColumnName, targetDataColumns[i].ColumnName,
										  sourceDataColumns[i].DataType, targetDataColumns[i].DataType));
			}
		}

		/// <summary>
		/// Reads the table's indexes, keeps the unique ones and groups them by index name,
		/// collecting the cached columns of each. An index that refers to a column not in the cache
		/// is marked system and ignored. Primary keys are processed first. For each remaining key,
		/// an existing table constraint on the same columns is reused and cached under this index
		/// name; otherwise a new UniqueConstraint is added to the table and cached. Per-index
		/// errors are traced.
		/// </summary>
		private void RetrieveUniqueConstraints(
			Table table)
		{
			var tableSchemaFilter = new SchemaFilter(table.DbSchemaName, table.DbTableName);
			var indexes = this._connection.GetDataSourceSchema(SchemaType.Indexes, tableSchemaFilter);
			var uniqueKeys = new Dictionary<string, UniqueConstraintInfo>();

			foreach (var index in indexes.OfType<Index>().Where(x => x.IsUnique))
			{
				var dbUniqueKeyName = index.Name;
				try
				{
					UniqueConstraintInfo uniqueConstraintInfo;
					// Items sharing a name merge into one entry, with their columns appended in
					// order.
					if (!uniqueKeys.TryGetValue(dbUniqueKeyName, out uniqueConstraintInfo))
					{
						uniqueConstraintInfo = new UniqueConstraintInfo
						{
							Name = dbUniqueKeyName,
							IsPrimaryKey = index.IsPrimaryKey,
							Columns = new List<Column>()
						};
						uniqueKeys.Add(dbUniqueKeyName, uniqueConstraintInfo);
					}

					var indexColumnNames = from indexColumnSchema in index.Columns
										   select indexColumnSchema.Name;
					foreach (var indexedColumnName in indexColumnNames)
					{
						if (this._cache.ContainsColumn(table, indexedColumnName))
						{
							uniqueConstraintInfo.Columns.Add(this._cache.GetColumn(table, indexedColumnName));
						}
						else
						{
							// A single unknown column, such as one ColumnBuilder skipped for
							// having object type, disqualifies the whole key.
							uniqueConstraintInfo.IsSystem = true;
						}
					}
				}
				catch (Exception ex)
				{
					var text = string.Format("unique constraint {1} (table: {0})", table, dbUniqueKeyName);
					DiagContext.DataSourceView.TraceError(GenerationError, text, ex);
				}
			}

			// Sorting primary keys first means that when a unique index has the same columns as
			// the primary key, the primary key is created first and the index name is then mapped
			// to it through FindUniqueConstraint.
			var actualUniqueKeys =
				from info in uniqueKeys.Values.OrderByDescending(info => info.IsPrimaryKey)
				where !info.IsSystem
				select info;
			foreach (var actualUniqueKey in actualUniqueKeys)
			{
				try
				{
					var uniqueConstraint = table.FindUniqueConstraint(new ReadOnlyColumnCollection(actualUniqueKey.Columns));
					if (uniqueConstraint != null)
					{
						// Caching under this index name lets foreign keys whose ReferencedKeyName
						// is this index find the constraint, even though it was built for another
						// key.
						this._cache.Add(actualUniqueKey.Name, uniqueConstraint);
						continue;
					}

					// ElementName joins the table's element name and the index name with an
					// underscore, e.g. Orders and PK_Orders give Orders_PK_Orders.
					var newUniqueConstraint = new UniqueConstraint(new ReadOnlyColumnCollection(actualUniqueKey.Columns), actualUniqueKey.IsPrimaryKey)
					{
						ElementName = table.ElementName + "_" + actualUniqueKey.Name,
						DbConstraintName = actualUniqueKey.Name
					};

					table.Constraints.Add(newUniqueConstraint);
					this._cache.Add(newUniqueConstraint);
				}
				catch (Exception ex)
				{
					var text = string.Format("unique constraint {0} (table: {1})", actualUniqueKey.Name, table);
					DiagContext.DataSourceView.TraceError(GenerationError, text, ex);
				}
			}
		}

		/// <summary>
		/// Reads all foreign keys and keeps those whose relations touch a restricted table on
		/// either side, or all of them when dbTableNames is null. Their column pairs are grouped by
		/// key name. Each pair must resolve its source table, its target table, and the source
		/// table's unique constraint named ReferencedKeyName in the cache; otherwise a warning is
		/// traced and that pair is skipped. A second pass turns each group into a
		/// ForeignKeyConstraint and adds it to its table and the cache unless an equal one is
		/// already there.
		/// </summary>
		private void RetrieveForeignKeyConstraints(IEnumerable<DbTableName> dbTableNames)
		{
			var foreignKeys = this._connection.GetDataSourceSchema(SchemaType.ForeignKeys);

			Func<ForeignKey, bool> restriction = table => true;

			if (dbTableNames != null)
				restriction = constraint => dbTableNames.Any(tableName => constraint.Relations.Any(relation =>
					tableName.Equals(new DbTableName(relation.Source.TableSchema, relation.Source.TableName)) ||
						tableName.Equals(new DbTableName(relation.Target.TableSchema, relation.Target.TableName))));

			// Keyed by foreign key name. The order of the relation items decides the order of
			// TargetColumns, which is compared position by position with the unique constraint's
			// columns.
			IDictionary<string, ForeignKeyConstraintInfo> actualForeignKeys = new Dictionary<string, ForeignKeyConstraintInfo>();

			var actualForeignKeyConstraints =
				from foreignKey in foreignKeys.OfType<ForeignKey>().Where(restriction)
				select foreignKey;

			foreach (var foreignKey in actualForeignKeyConstraints)
			{
				var name = foreignKey.Name;
				foreach (var sourceTargetPairRelation in foreignKey.Relations)
				{
					var targetSchemaName = sourceTargetPairRelation.Target.TableSchema;
					var targetTableName = sourceTargetPairRelation.Target.TableName;

					var sourceSchemaName = sourceTargetPairRelation.Source.TableSchema;
					var sourceTableName = sourceTargetPairRelation.Source.TableName;
					try
					{
						var sourceTable = this._cache.GetTable(sourceSchemaName, sourceTableName);
						if (sourceTable == null)
						{
							DiagContext.DataSourceView.TraceWarning(
								GenerationError,
								string.Format("foreign key constraint {0} (target: {1}.{2}, source {3}.{4})", name, targetSchemaName, targetTableName, sourceSchemaName, sourceTableName),
								string.Format("Cannot find source table '[{0}].[{1}]'.", sourceSchemaName, sourceTableName));
							continue;
						}

						var targetTable = this._cache.GetTable(targetSchemaName, targetTableName);
						if (targetTable == null)
						{
							DiagContext.DataSourceView.TraceWarning(
								GenerationError,
								string.Format("foreign key constraint {0} (target: {1}.{2}, source {3}.{4})", name, targetSchemaName, targetTableName, sourceSchemaName, sourceTableName),
								string.Format("Cannot find target table '[{0}].[{1}]'.", targetSchemaName, targetTableName));
							continue;
						}

						// unique constraint name equals primary key name
						var uniqueConstraintName = foreignKey.ReferencedKeyName;

						var uniqueConstraint = this._cache.GetUniqueKey(sourceTable, uniqueConstraintName);
						if (uniqueConstraint == null)
						{
							DiagContext.DataSourceView.TraceWarning(
								GenerationError,
								string.Format("foreign key constraint {0} (target: {1}.{2}, source {3}.{4})", name, targetSchemaName, targetTableName, sourceSchemaName, sourceTableName),
								string.Format("Cannot find unique constraint '{0}'.", uniqueConstraintName));
							continue;
						}

						ForeignKeyConstraintInfo foreignKeyConstraintInfo;
						if (!actualForeignKeys.TryGetValue(name, out foreignKeyConstraintInfo))
						{
							foreignKeyConstraintInfo = new ForeignKeyConstraintInfo
							{
								Name = name,
								UniqueConstraint = uniqueConstraint,
								TargetColumns = new List<Column>() // target table is typically the sourse of a foreign key constraint
							};
							actualForeignKeys.Add(name, foreignKeyConstraintInfo);
						}

						var targetColumn = sourceTargetPairRelation.Target.ColumnName;
						// GetColumn throws when the target column was not cached; the catch below
						// traces it, and only this pair is lost.
						foreignKeyConstraintInfo.TargetColumns.Add(this._cache.GetColumn(targetTable, targetColumn));
					}
					catch (Exception ex)
					{
						var text = string.Format("foreign key constraint {0} (target: {1}.{2}, source {3}.{4})", name, targetSchemaName, targetTableName, sourceSchemaName, sourceTableName);
						DiagContext.DataSourceView.TraceError(GenerationError, text, ex);
					}
				}
			}

			foreach (var actualForeignKey in actualForeignKeys.Values)
			{
				try
				{
					var sourceTable = actualForeignKey.UniqueConstraint.Table;

					// When every unique-constraint column is the same object as the collected
					// target column at that position, the key points a column set at itself and is
					// skipped. The loop indexes TargetColumns by the unique constraint's count, so
					// a group with fewer collected columns throws and is traced.
					var uniqueConstraintColumns = new List<Column>(actualForeignKey.UniqueConstraint.Columns);
					bool allColumnsMatch = true;
					for (var i = 0; i < uniqueConstraintColumns.Count; i++)
					{
						if (uniqueConstraintColumns[i] != actualForeignKey.TargetColumns[i])
						{
							allColumnsMatch = false;
							break;
						}
					}

					if (allColumnsMatch)
					{
						continue;
					}

					// Built from the collected target columns and the unique constraint's columns;
					// ElementName joins the source table's element name and the key name.
					var newForeignKeyConstraint = new ForeignKeyConstraint(new ReadOnlyColumnCollection(actualForeignKey.TargetColumns), new ReadOnlyColumnCollection(uniqueConstraintColumns))
					{
						DbConstraintName = actualForeignKey.Name,
						ElementName = sourceTable.ElementName + "_" + actualForeignKey.Name
					};

					// A key whose underlying DataConstraint is already on the table is neither
					// added nor cached again.
					if (newForeignKeyConstraint.Table.Constraints.Find<ForeignKeyConstraint>(newForeignKeyConstraint.DataConstraint) == null)
					{
						newForeignKeyConstraint.Table.Constraints.Add(newForeignKeyConstraint);
						this._cache.Add(newForeignKeyConstraint);
					}
				}
				catch (Exception ex)
				{
					var text = string.Format("foreign key constraint {0} (unique constraint: {1})", actualForeignKey.Name, actualForeignKey.UniqueConstraint.DbConstraintName);
					DiagContext.DataSourceView.TraceError(GenerationError, text, ex);
				}
			}
		}

		/// <summary>
		/// Accumulator for one unique index while its items are read; IsSystem marks an index that
		/// refers to an uncached column.
		/// </summary>
		private class UniqueConstraintInfo
		{
			public string Name;
			public bool IsSystem;
			public bool IsPrimaryKey;
			public List<Column> Columns;
		}

		/// <summary>
		/// Accumulator for one foreign key: the resolved unique constraint it references and the
		/// target columns collected from its relation pairs.
		/// </summary>
		private class ForeignKeyConstraintInfo
		{
			public string Name;
			public UniqueConstraint UniqueConstraint;
			public List<Column> TargetColumns;
		}

		/// <summary>
		/// Turns a schema column into a view column, with two rule sets chosen by
		/// isUsedInStoredProcedure. For tables and logical tables, a column with no type or of type
		/// object is skipped by returning null. For procedure results, a missing type is an error,
		/// object is accepted, and precision and scale (for decimal, float and double) and the
		/// provider type code are copied.
		/// </summary>
		private static class ColumnBuilder
		{
			private const int BlobEdge = 8 * 1024;

			public static Column CreateColumn(SemanticModeling.RelationalModel.Definition.Column columnSchema, bool isUsedInStoredProcedure)
			{
				var type = columnSchema.DataType;
				if (type == null)
				{
					if (isUsedInStoredProcedure)
						throw new GenerationException(string.Format("Cannot generate column '{0}' for stored procedure", columnSchema.Name));
					return null;
				}
				if (!isUsedInStoredProcedure && type == typeof(object))
					return null;

				// Column name, database name and friendly name all start as the schema name, and
				// IsBlob follows the schema's IsLong flag.
				var newColumn = new Column(new DataColumn(columnSchema.Name, type))
				{
					DateTimeMode = DateTimeMode.Default,
					DbColumnName = columnSchema.Name,
					FriendlyName = columnSchema.Name,
					IsBlob = columnSchema.IsLong,
					IsNullable = columnSchema.IsNullable,
					IsReadOnly = columnSchema.IsReadOnly,
					AutoIncrement = columnSchema.IsAutoIncrement,
					ColumnType = ColumnType.Column
				};
				if (isUsedInStoredProcedure)
				{
					if (columnSchema.DataType == typeof(decimal) ||
						columnSchema.DataType == typeof(float) ||
						columnSchema.DataType == typeof(double))
					{
						newColumn.NumericPrecision = columnSchema.NumericPrecision;
						newColumn.NumericScale = columnSchema.NumericScale;
					}
					newColumn.ProviderTypeCode = columnSchema.ProviderType;
				}

				// Size is copied only for string and byte[] columns; other types keep the column's
				// default size.
				if (Type.GetTypeCode(type) == TypeCode.String || type == typeof(byte[]))
					newColumn.Size = columnSchema.Size;

				return newColumn;
			}
		}

		/// <summary>
		/// Lookup tables for one retrieval pass: tables by schema then name, and columns, unique
		/// constraints and foreign keys by name within each owning table. Every Add uses
		/// Dictionary.Add, so a second item with the same key throws ArgumentException, which the
		/// caller's try block traces.
		/// </summary>
		private class Cache
		{
			private readonly IDictionary<string, IDictionary<string, Table>> _tables;
			private readonly IDictionary<Table, IDictionary<string, Column>> _columns;
			private readonly IDictionary<Table, IDictionary<string, UniqueConstraint>> _uniqueConstraints;
			private readonly IDictionary<Table, IDictionary<string, ForeignKeyConstraint>> _foreignKeyConstraints;

			public Cache()
			{
				this._tables = new Dictionary<string, IDictionary<string, Table>>();
				this._columns = new Dictionary<Table, IDictionary<string, Column>>();
				this._uniqueConstraints = new Dictionary<Table, IDictionary<string, UniqueConstraint>>();
				this._foreignKeyConstraints = new Dictionary<Table, IDictionary<string, ForeignKeyConstraint>>();
			}

			public void Clear()
			{
				this._tables.Clear();
				this._columns.Clear();
				this._uniqueConstraints.Clear();
				this._foreignKeyConstraints.Clear();
			}

			public void Add(Table table)
			{
				IDictionary<string, Table> tablesBySchema;
				// Table lookups are keyed by schema first; a null schema name is keyed as an
				// empty string.
				var schemaKey = table.DbSchemaName ?? string.Empty;
				if (!this._tables.TryGetValue(schemaKey, out tablesBySchema))
				{
					tablesBySchema = new Dictionary<string, Table>();
					this._tables.Add(schemaKey, tablesBySchema);
				}

				// A second table with the same schema and DbTableName throws here, after its
				// schema bucket already exists.
				tablesBySchema.Add(table.DbTableName, table);
			}

			/// <summary>
			/// Columns are grouped by their Table and keyed by DbColumnName, the name
			/// RetrieveUniqueConstraints and RetrieveForeignKeyConstraints look up.
			/// </summary>
			public void Add(Column column)
			{
				IDictionary<string, Column> columns;
				if (!this._columns.TryGetValue(column.Table, out columns))
				{
					columns = new Dictionary<string, Column>();
					this._columns.Add(column.Table, columns);
				}

				columns.Add(column.DbColumnName, column);
			}

			public void Add(UniqueConstraint uniqueConstraint)
			{
				this.Add(uniqueConstraint.DbConstraintName, uniqueConstraint);
			}

			/// <summary>
			/// Also called directly to register an existing constraint under a different index
			/// name; the bucket is chosen by the constraint's own Table.
			/// </summary>
			public void Add(string constraintName, UniqueConstraint uniqueConstraint)
			{
				IDictionary<string, UniqueConstraint> uniqueConstraints;
				if (!this._uniqueConstraints.TryGetValue(uniqueConstraint.Table, out uniqueConstraints))
				{
					uniqueConstraints = new Dictionary<string, UniqueConstraint>();
					this._uniqueConstraints.Add(uniqueConstraint.Table, uniqueConstraints);
				}

				uniqueConstraints.Add(constraintName, uniqueConstraint);
			}

			/// <summary>
			/// Foreign keys are bucketed by DestinationTable and keyed by DbConstraintName;
			/// ForeignKeys flattens them for Populate.
			/// </summary>
			public void Add(ForeignKeyConstraint foreignKeyConstraint)
			{
				IDictionary<string, ForeignKeyConstraint> foreignKeyConstraints;
				if (!this._foreignKeyConstraints.TryGetValue(foreignKeyConstraint.DestinationTable, out foreignKeyConstraints))
				{
					foreignKeyConstraints = new Dictionary<string, ForeignKeyConstraint>();
					this._foreignKeyConstraints.Add(foreignKeyConstraint.DestinationTable, foreignKeyConstraints);
				}

				foreignKeyConstraints.Add(foreignKeyConstraint.DbConstraintName, foreignKeyConstraint);
			}

			/// <summary>
			/// Returns null when either level misses, which RetrieveForeignKeyConstraints turns
			/// into a warning. The schema is normalized the same way as in Add.
			/// </summary>
			public Table GetTable(string schema, string tableName)
			{
				IDictionary<string, Table> tablesBySchema;
				Table result;
				if (!this._tables.TryGetValue(schema ?? string.Empty, out tablesBySchema) ||
						!tablesBySchema.TryGetValue(tableName, out result))
				{
					return null;
				}

				return result;
			}

			/// <summary>
			/// Throws KeyNotFoundException when the table or column is absent; call ContainsColumn
			/// first when absence is possible.
			/// </summary>
			public Column GetColumn(Table table, string columnName)
			{
				return this._columns[table][columnName];
			}

			public bool ContainsColumn(Table table, string columnName)
			{
				IDictionary<string, Column> columnsByName;
				return this._columns.TryGetValue(table, out columnsByName) && columnsByName.ContainsKey(columnName);
			}

			/// <summary>
			/// Returns null when the table or name is unknown. The name is either the database
			/// constraint name or an alias added through Add(string, UniqueConstraint).
			/// </summary>
			public UniqueConstraint GetUniqueKey(Table table, string uniqueConstraintName)
			{
				IDictionary<string, UniqueConstraint> uniqueKeysByName;
				UniqueConstraint result;
				if (!this._uniqueConstraints.TryGetValue(table, out uniqueKeysByName) ||
					!uniqueKeysByName.TryGetValue(uniqueConstraintName, out result))
				{
					return null;
				}

				return result;
			}

			/// <summary>
			/// Flattens every schema bucket; the order follows dictionary enumeration, not
			/// retrieval order.
			/// </summary>
			public IEnumerable<Table> Tables
			{
				get { return this._tables.Values.SelectMany(schemaTables => schemaTables.Values); }
			}

			public IEnumerable<ForeignKeyConstraint> ForeignKeys
			{
				get { return this._foreignKeyConstraints.Values.SelectMany(tableForeignKeys => tableForeignKeys.Values); }
			}
		}
	}
}
