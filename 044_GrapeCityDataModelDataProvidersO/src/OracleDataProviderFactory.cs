/*
 * Builds the Oracle pieces the data model needs: a syntax provider, a statistics provider built on
 * its own syntax provider, a schema provider, the managed Oracle client's ADO.NET factory, and a
 * wrapper that adapts a native reader to the model's reader interface.
 */
using System.Data.Common;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using Oracle.ManagedDataAccess.Client;

namespace GrapeCity.DataModel.DataProviders.Oracle
{
	public class OracleDataProviderFactory : DataProviderFactory
	{
		public override string Name
		{
			get { return "ORACLE"; }
		}

		#region methods

		public override SyntaxProvider CreateSyntaxProvider()
		{
			return new OracleSyntaxProvider();
		}

		public override StatisticsProvider CreateStatisticsProvider()
		{
			// Each call creates a fresh syntax provider for the statistics provider instead of
			// sharing one.
			return new OracleStatisticsProvider(CreateSyntaxProvider());
		}

		public override SchemaProvider CreateSchemaProvider()
		{
			return new OracleSchemaProvider();
		}

		public override DbProviderFactory CreateDbProviderFactory()
		{
			// Returns the client's singleton factory, so every call yields the same instance.
			return OracleClientFactory.Instance;
		}

		public override GrapeCity.DataModel.SemanticModeling.Data.IDataReader CreateDataReader(System.Data.IDataReader nativeReader)
		{
			// The native reader must be the managed client's OracleDataReader; any other type
			// throws InvalidCastException here, while null passes the cast and is rejected by the
			// wrapper's constructor.
			return new OracleDataReader((global::Oracle.ManagedDataAccess.Client.OracleDataReader)nativeReader, CreateSchemaProvider());
		}
		#endregion
	}
}
