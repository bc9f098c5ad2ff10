using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.RelationalProvider.Generation;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Extensibility.Generation;
using CommandBehavior = GrapeCity.DataModel.SemanticModeling.Data.CommandBehavior;
using CommandType = GrapeCity.DataModel.SemanticModeling.Data.CommandType;

namespace GrapeCity.DataModel.RelationalProvider.Querying
{
	/// <summary>
	/// Provides a default implementation of <see cref="ITableDataRetriever"/> interface.
	/// </summary>
	internal class TableDataRetriever : ITableDataRetriever
	{
		/// <summary>
		/// The Data source where the data is requested.
		/// </summary>
		protected readonly DataSource _dataSource;

		/// <summary>
		/// This is used for generating the TSQL selects for the tables.
		/// </summary>
		private readonly ISqlCommandBuilder _commandBuilder;

		/// <summary>
		/// Initializes a new instance of <see cref="TableDataRetriever"/> class.
		/// </summary>
		/// <param name="dataSourceView">The DataSourceView object containing all the information used for retrieving the data.</param>
		public TableDataRetriever(DataSourceView dataSourceView)
		{
			if (dataSourceView == null)
				throw new ArgumentNullException("dataSourceView");
			// Only the first data source of the view is used; First throws if the view has none.
			this._dataSource = dataSourceView.DataSources.First();

			var viewProvider = dataSourceView.CreateDataSourceViewProvider();
			// The built command builder must be an ISqlCommandBuilder or this cast throws.
			_commandBuilder = (ISqlCommandBuilder) viewProvider.CreateCommandBuilder(null, dataSourceView);
		}
		
		/// <summary>
		/// Retrieves the table data of the specified semantic table and the specified parameter values.
		/// </summary>
		/// <param name="table">The semantic table.</param>
		/// <param name="parameterValues">
		/// A System.Collections.Generic.IDictionary&lt;TKey, TValue&gt; of System.String and System.Object values.
		/// </param>
		/// <param name="behavior">Combination of <see cref="GetDataBehavior"/> flags specifying the behavior of the configuration om the table.</param>
		/// <param name="timeout">Value of the command timeout.</param> 
		/// <returns>A <see cref="IDataReader"/>.</returns>
		public IDataReader RetrieveTableData(Table table, IDictionary<string, object> parameterValues, GetDataBehavior behavior, int? timeout)
		{
			if (table is FunctionalTable)
			{
				return this.RetrieveFunctionalTable((FunctionalTable)table, parameterValues);
			}

			// Set the CommandBehavior required to retrieve the schema only
			var commandBehavior = CommandBehavior.CloseConnection;
			switch (behavior)
			{
				case GetDataBehavior.FillSchema:
					commandBehavior |= CommandBehavior.SchemaOnly;
					break;
				case GetDataBehavior.FillData:
					break;
				default:
					// Only FillSchema and FillData are accepted; combined or other values are
					// rejected.
					throw new ArgumentOutOfRangeException("behavior");
			}

			// Create a connection and a command.
			var connection = _dataSource.CreateConnection();
			var command = connection.CreateCommand();

			// A single node tree selects the whole table; DISTINCT is discouraged so that
			// duplicate rows and blob columns are returned as they are.
			var tableTree = new SqlTree { Root = new SqlNode(table, true), DiscourageDistinct = true };

			command.CommandText = _commandBuilder.BuildQuery(new[] {tableTree}).Query;
			command.CommandType = CommandType.Text;

			// Without a timeout the connection's default command timeout applies.
			if (timeout.HasValue)
			{
				command.CommandTimeout = timeout.Value;
			}

			// Open the connection to the server and execute the sql, returning the results in a DataReader.
			try
			{
				connection.Open();
				return command.ExecuteReader(commandBehavior);
			}
			catch
			{
				var disposableCommand = (object)command as IDisposable;
				if (disposableCommand != null)
					disposableCommand.Dispose();
				var disposableConnection = (object)connection as IDisposable;
				if (disposableConnection != null)
					disposableConnection.Dispose();
				throw;
			}
		}

		protected virtual IDataReader RetrieveFunctionalTable(FunctionalTable table, IDictionary<string, object> parameterValues)
		{
			throw new NotSupportedException();
		}
	}
}
