/*
 * Base for a database provider. Subclasses give the name, the syntax, statistics and schema
 * providers, and the ADO.NET DbProviderFactory. The virtual helpers build on that factory and
 * return native connections, parameters and readers wrapped in semantic-model types.
 */
using System;
using System.Data.Common;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;

namespace GrapeCity.DataModel.SemanticModeling.RelationalModel
{
	public abstract class DataProviderFactory
	{
		#region Properties

		public abstract string Name { get; }

		#endregion Properties

		#region Methods

		public abstract SyntaxProvider CreateSyntaxProvider();
		public abstract StatisticsProvider CreateStatisticsProvider();
		public abstract SchemaProvider CreateSchemaProvider();
		public abstract DbProviderFactory CreateDbProviderFactory();

		public virtual IDbConnection CreateConnection(string connectionString)
		{
			var connection = CreateDbProviderFactory().CreateConnection();
			// DbProviderFactory.CreateConnection can return null, and that case becomes an
			// InvalidOperationException instead of a failure when the connection string is set.
			if (connection == null)
				throw new InvalidOperationException();
			connection.ConnectionString = connectionString;
			return new DbConnection(connection, this);
		}

		public virtual IRelationalDataParameter CreateParameter()
		{
			return new DataParameter(CreateDbProviderFactory().CreateParameter());
		}

		public virtual IDataReader CreateDataReader(System.Data.IDataReader nativeReader)
		{
			// CreateSchemaProvider is called again for every reader this creates.
			return new DataReader(nativeReader, CreateSchemaProvider());
		}

		#endregion Methods
	}
}
