/*
 * Public connection for the Postgres adapter. It wraps a PostgresAdapterConnectionImpl, created
 * with or without a connection string, and binds each new GcPostgresAdapterCommand to itself.
 * ProviderInfoAttribute links the class to PostgresAdapterProviderInfo. The IGetUnifiedSchema
 * members forward to the base GetSchema overloads, and the single-argument form passes null
 * restrictions, so no restriction filter applies to the named collection.
 */
using System.Data;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.Postgres.Internal;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Postgres
{
	[ProviderInfoAttribute(typeof(PostgresAdapterProviderInfo))]
	public class GcPostgresAdapterConnection : DbConnectionWrap<PostgresAdapterConnectionImpl, PostgresAdapterCommandImpl, GCDbParameter>, IGetUnifiedSchema
	{
		public GcPostgresAdapterConnection() : base()
		{
		}
		public GcPostgresAdapterConnection(string connectionString) : base(connectionString)
		{
		}
		protected override DbCommandWrap<PostgresAdapterConnectionImpl, PostgresAdapterCommandImpl, GCDbParameter> 
			CreateDbCommandWrap() => new GcPostgresAdapterCommand(this);
		protected override PostgresAdapterConnectionImpl CreateInnerConnection() => new PostgresAdapterConnectionImpl();
		protected override PostgresAdapterConnectionImpl CreateInnerConnection(string connectionString) => new PostgresAdapterConnectionImpl(connectionString);
		DataTable IGetUnifiedSchema.GetSchema() => this.GetSchema();
		DataTable IGetUnifiedSchema.GetSchema(string collectionName) => this.GetSchema(collectionName, null);
		DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues) => this.GetSchema(collectionName, restrictionValues);
	}
}
