/*
 * Describes single units of a data source view: tables, views, logical tables built from a query,
 * columns, logical columns built from an expression, stored procedures and relations. Each unit is
 * tied to a data source by name, and callers fetch data for some of them through GetData, whose
 * two-argument form forwards with no timeout. Where data can be fetched, the method builds a
 * temporary model object, opens a connection from the named data source, and asks the view for a
 * generator that carries the timeout. It then returns a reader that owns the connection; on any
 * failure before that point the connection is disposed and the exception rethrown. Plain column
 * and relation descriptions throw NotSupportedException, and tables and views delegate to
 * DataSourceViewManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;

namespace GrapeCity.DataModel.RelationalProvider.Generation.DataSourceViewTools
{
    /// <summary>
    /// Base for column units. dataSource, table and columnName are required, while description may
    /// be null.
    /// </summary>
    public class ColumnDescription : IDataSourceViewUnitDescription
    {
        private readonly string _dataSource;
        private readonly Table _table;
        private readonly string _columnName;
        private readonly string _description;

        public ColumnDescription(string dataSource, Table table, string columnName, string description)
        {
            if (dataSource is null) throw new ArgumentNullException(nameof(dataSource));
            if (table is null) throw new ArgumentNullException(nameof(table));
            if (columnName is null) throw new ArgumentNullException(nameof(columnName));

            _dataSource = dataSource;
            _table = table;
            _columnName = columnName;
            _description = description;
        }

        public Table Table => _table;

        public string ColumnName => _columnName;
        
        public string Description => _description;

        public string DataSource => _dataSource;

        /// <inheritdoc />
        public virtual IDataReader GetData(DataSourceView dataSourceView, GetDataBehavior behavior)
        {
            // Calls the virtual overload, so a derived class such as LogicalColumnDescription
            // serves both entry points by overriding only one.
            return GetData(dataSourceView, behavior, null);
        }

        /// <inheritdoc />
        public virtual IDataReader GetData(DataSourceView dataSourceView, GetDataBehavior behavior, int? timeout)
        {
            // A plain column has no query of its own to run.
            throw new NotSupportedException();
        }
    }

    public class LogicalColumnDescription : ColumnDescription
    {
        /// <summary>
        /// The expression text for the computed column. It is kept as given and not checked.
        /// </summary>
        private readonly string _expression;

        public LogicalColumnDescription(string dataSource, Table table, string columnName, string expression, string description)
            : base(dataSource, table, columnName, description)
        {
            _expression = expression;
        }

        public string Expression => _expression;

        /// <inheritdoc />
        public override IDataReader GetData(DataSourceView dataSourceView, GetDataBehavior behavior, int? timeout)
        {
            // SingleResult is used for normal reads; SchemaOnly replaces it and then jumps to the
            // shared Default code through goto case.
            var dataReaderBehavior = CommandBehavior.SingleResult;
            switch (behavior)
            {
                case GetDataBehavior.SchemaOnly:
                    dataReaderBehavior = CommandBehavior.SchemaOnly;
                    goto case GetDataBehavior.Default;
                case GetDataBehavior.Default:
                    // The temporary LogicalColumn carries the expression and uses ColumnName for
                    // every name, so the generated query sees one consistent name.
                    var logicalColumn = new LogicalColumn(ColumnName)
                    {
                        ColumnType = ColumnType.Expression,
                        ExpressionText = _expression,
                        DateTimeMode = DateTimeMode.Default,
                        DbColumnName = ColumnName,
                        FriendlyName = ColumnName,
                        Description = Description,
                    };

                    // LINQ First throws InvalidOperationException when no data source has exactly
                    // this name.
                    var connection = dataSourceView.DataSources.First(x => x.Name == DataSource).CreateConnection();
                    try
                    {
                    connection.Open();
                    // The cast requires the view to produce a relational generator. The timeout
                    // passed here comes back as CommandTimeout below.
                    var generator = (RelationalDataSourceViewGenerator)dataSourceView.CreateDataSourceViewGenerator(DataSource, timeout);
                    // The column is checked on the already-open connection before its query is
                    // built.
                    generator.VerifyColumn(dataSourceView, connection, Table, logicalColumn);
                    var command = connection.CreateCommand();
                    if (generator.CommandTimeout.HasValue)
                    {
                        command.CommandTimeout = generator.CommandTimeout.Value;
                    }
                    command.CommandText = generator.GetColumnQuery(dataSourceView, Table, logicalColumn);
                    command.CommandType = CommandType.Text;
                    // The reader is returned open and closes the connection when it is closed, so
                    // whoever consumes the reader must close it.
                    return command.ExecuteReader(dataReaderBehavior | CommandBehavior.CloseConnection);
                    }
                    catch
                    {
                        // Releases the connection on any failure before a reader has taken
                        // ownership of it, including errors from Open, the cast or the check.
                        connection.Dispose();
                        throw;
                    }
                default:
                    // Only Default and SchemaOnly are handled.
                    throw new ArgumentOutOfRangeException(nameof(behavior));
            }
        }
    }

    /// <summary>
    /// A relation between source and target columns plus a builder name kept as given. It inherits
    /// GetData, which throws NotSupportedException.
    /// </summary>
    public sealed class LogicalRelationDescription : RelationDescription
    {
        private readonly string _builderName;
        public LogicalRelationDescription(string dataSource, string builderName, ICollection<Column> sourceColumns, ICollection<Column> targetColumns, string relationName, string description)
            : base(dataSource, sourceColumns, targetColumns, relationName, description)
        {
            _builderName = builderName;
        }

        public string BuilderName => _builderName;
    }


    /// <summary>
    /// A table defined by a SQL query, which must be non-empty.
    /// </summary>
    public class LogicalTableDescription : TableDescription
    {
        private readonly string _query;

        public LogicalTableDescription(
            string dataSource, 
            string tableName, 
            string schemaName, 
            string query, 
            string description) : base(dataSource, tableName, schemaName, description)
        {
            if (string.IsNullOrEmpty(query)) throw new ArgumentException(nameof(query));

            _query = query;
        }

        public string Query => _query;

        /// <inheritdoc />
        public override IDataReader GetData(DataSourceView dataSourceView, GetDataBehavior behavior, int? timeout)
        {
            // The connection and the generator both use this description's DataSource name.
            var dataSource = dataSourceView.DataSources.Find(DataSource);
            var dataReaderBehavior = CommandBehavior.SingleResult;
            switch (behavior)
            {
                case GetDataBehavior.SchemaOnly:
                    dataReaderBehavior = CommandBehavior.SchemaOnly;
                    goto case GetDataBehavior.Default;
                case GetDataBehavior.Default:
                    // The temporary LogicalTable takes the query as its text and the table name as
                    // its database name. VerifyNested checks it on the open connection before the
                    // query itself runs.
                    var table = new LogicalTable(TableName)
                    {
                        QueryText = _query,
                        DbSchemaName = SchemaName,
                        DbTableName = TableName,
                        Description = Description,
                    };

                    var connection = dataSource.CreateConnection();
                    try
                    {
                    connection.Open();
                    var generator = (RelationalDataSourceViewGenerator)dataSourceView.CreateDataSourceViewGenerator(DataSource, timeout);
                    generator.VerifyNested(dataSourceView, connection, table);

                    var command = connection.CreateCommand();
                    if (generator.CommandTimeout.HasValue)
                    {
                        command.CommandTimeout = generator.CommandTimeout.Value;
                    }
                    // The stored query is sent unchanged as a text command.
                    command.CommandText = table.QueryText;
                    command.CommandType = CommandType.Text;
                    // The returned reader keeps the connection open until the caller closes it.
                    return command.ExecuteReader(dataReaderBehavior | CommandBehavior.CloseConnection);
                    }
                    catch
                    {
                        // As with logical columns, the connection is released here only when no
                        // reader was returned.
                        connection.Dispose();
                        throw;
                    }
                default:
                    throw new ArgumentOutOfRangeException(nameof(behavior));
            }
        }
    }

    /// <summary>
    /// A column of a stored procedure result. Its description is always null, and its parameter
    /// list is required.
    /// </summary>
    public sealed class ProcedureColumnDescription : ColumnDescription
    {
        private readonly IEnumerable<ProcedureParameterDescription> _parameters;

        public ProcedureColumnDescription(string dataSource, StoredProcedureTable table, string columnName, IEnumerable<ProcedureParameterDescription> parameters) 
            : base(dataSource, table, columnName, null)
        {
            if (parameters is null) throw new ArgumentNullException(nameof(parameters));

            _parameters = parameters;
        }

        public IEnumerable<ProcedureParameterDescription> Parameters => _parameters;
    }

    /// <summary>
    /// A stored procedure unit. The data source name and procedure name must be non-empty; the
    /// schema may be null or empty, and parameters are not checked.
    /// </summary>
    public class ProcedureDescription : IDataSourceViewUnitDescription
    {
        private readonly string _dataSource;
        private readonly string _schema;
        private readonly string _name;
        private readonly IEnumerable<ProcedureParameterDescription> _parameters;

        public ProcedureDescription(string dataSource, string name, string schema, IEnumerable<ProcedureParameterDescription> parameters)
        {
            if (string.IsNullOrEmpty(dataSource)) throw new ArgumentException(nameof(dataSource));
            if (string.IsNullOrEmpty(name)) throw new ArgumentException(nameof(name));

            _dataSource = dataSource;
            _name = name;
            _schema = schema;
            _parameters = parameters;
        }

        public string TableName => _name;

        public string SchemaName => _schema;

        public IEnumerable<ProcedureParameterDescription> Parameters => _parameters;

        public string DataSource => _dataSource;

        /// <inheritdoc />
        public IDataReader GetData(DataSourceView dataSourceView, GetDataBehavior behavior)
        {
            return GetData(dataSourceView, behavior, null);
        }

        /// <inheritdoc />
        public IDataReader GetData(DataSourceView dataSourceView, GetDataBehavior behavior, int? timeout)
        {
            var dataSource = dataSourceView.DataSources.Find(_dataSource);
            var dataReaderBehavior = CommandBehavior.SingleResult;
            switch (behavior)
            {
                case GetDataBehavior.SchemaOnly:
                    // Schema requests use KeyInfo rather than SchemaOnly, so the procedure is
                    // actually executed and the reader also reports key column information.
                    dataReaderBehavior = CommandBehavior.KeyInfo;
                    goto case GetDataBehavior.Default;
                case GetDataBehavior.Default:
                    var connection = dataSource.CreateConnection();
                    try
                    {
                    connection.Open();
                    var command = connection.CreateCommand();
                    // Here the generator is needed only for its CommandTimeout, so no cast is
                    // made.
                    var generator = dataSourceView.CreateDataSourceViewGenerator(_dataSource, timeout);
                    if (generator.CommandTimeout.HasValue)
                    {
                        command.CommandTimeout = generator.CommandTimeout.Value;
                    }
                    // Names are bracket-quoted with each ] doubled. e.g. schema "dbo" and name
                    // "Get]Rows" give "[dbo].[Get]]Rows]", while an empty schema gives
                    // "[Get]]Rows]".
                    command.CommandText = string.IsNullOrEmpty(SchemaName) ?
                        string.Format("[{0}]", TableName.Replace("]", "]]")) :
                        string.Format("[{0}].[{1}]", SchemaName.Replace("]", "]]"), TableName.Replace("]", "]]"));
                    command.CommandType = CommandType.StoredProcedure;
                    foreach (var parameter in _parameters)
                    {
                        var dataParameter = command.CreateParameter();
                        dataParameter.Name = parameter.Name;
                        // A null parameter value is sent as DBNull.Value so the database receives
                        // a null, rather than the parameter having no value.
                        dataParameter.Value = parameter.Value ?? DBNull.Value;
                        command.Parameters.Add(dataParameter);
                    }
                    // The caller must dispose the reader, which also closes the connection.
                    return command.ExecuteReader(dataReaderBehavior | CommandBehavior.CloseConnection);
                    }
                    catch
                    {
                        // Disposes the connection when opening, building the command or executing
                        // it fails, then rethrows.
                        connection.Dispose();
                        throw;
                    }
                default:
                    throw new ArgumentOutOfRangeException(nameof(behavior));
            }
        }
    }

    /// <summary>
    /// A named argument for a stored procedure call. The name must be non-empty; the value may be
    /// null and becomes DBNull.Value when sent.
    /// </summary>
    public class ProcedureParameterDescription
    {
        public ProcedureParameterDescription(string name, object value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException(nameof(name));

            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }

    /// <summary>
    /// A relation between source and target column sets. No argument is checked, and GetData throws
    /// NotSupportedException.
    /// </summary>
    public class RelationDescription : IDataSourceViewUnitDescription
    {
        private readonly string _dataSource;
        private readonly ICollection<Column> _sourceColumns;
        private readonly ICollection<Column> _targetColumns;
        private readonly string _relationName;
        private readonly string _description;

        public RelationDescription(string dataSource, ICollection<Column> sourceColumns, ICollection<Column> targetColumns, string relationName, string description)
        {
            _dataSource = dataSource;
            _sourceColumns = sourceColumns;
            _targetColumns = targetColumns;
            _relationName = relationName;
            _description = description;
        }

        public ICollection<Column> SourceColumns => _sourceColumns;
        public ICollection<Column> TargetColumns => _targetColumns;
        public string RelationName => _relationName;
        public string Description => _description;
        public string DataSource => _dataSource;

        /// <inheritdoc />
        public IDataReader GetData(DataSourceView dataSourceView, GetDataBehavior behavior)
        {
            return GetData(dataSourceView, behavior, null);
        }

        /// <inheritdoc />
        public IDataReader GetData(DataSourceView dataSourceView, GetDataBehavior behavior, int? timeout)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A physical table, or a view through ViewDescription, identified by data source, schema and
    /// table name.
    /// </summary>
    public class TableDescription : IDataSourceViewUnitDescription
    {
        private readonly string _dataSource;
        private readonly string _tableName;
        private readonly string _schemaName;
        private readonly string _description;

        public TableDescription(string dataSource, string tableName, string schemaName, string description)
        {
            _dataSource = dataSource;
            _tableName = tableName;
            _schemaName = schemaName;
            _description = description;
        }

        public string TableName => _tableName;

        public string SchemaName => _schemaName;

        public string Description => _description;

        public string DataSource => _dataSource;

        /// <inheritdoc />
        public IDataReader GetData(DataSourceView dataSourceView, GetDataBehavior behavior)
        {
            return GetData(dataSourceView, behavior, null);
        }

        /// <inheritdoc />
        public virtual IDataReader GetData(DataSourceView dataSourceView, GetDataBehavior behavior, int? timeout)
        {
            // Builds a throwaway Table over a new DataTable named after the table and sets its
            // database names. The data read is then left to DataSourceViewManager.GetTableData.
            var table = new Table(new System.Data.DataTable(_tableName))
            {
                DbSchemaName = _schemaName,
                DbTableName = _tableName
            };
            return DataSourceViewManager.GetTableData(dataSourceView, table, null, behavior, timeout);
        }
    }

    /// <summary>
    /// A view is read exactly like a table, with the view name passed on as the table name.
    /// </summary>
    public class ViewDescription : TableDescription
    {
        /// <inheritdoc />
        public ViewDescription(string dataSource, string viewName, string schemaName, string description)
            : base(dataSource, viewName, schemaName, description)
        {
        }
    }

}
