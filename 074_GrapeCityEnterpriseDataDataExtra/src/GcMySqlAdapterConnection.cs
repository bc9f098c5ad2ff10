/*
 * Public connection for the MySQL adapter that owns a MySqlAdapterConnectionImpl, built with or
 * without a connection string. It hands out GcMySqlAdapterCommand instances bound to itself, and
 * the provider attribute ties it to MySqlAdapterProviderInfo. Unified schema requests go to the
 * inherited GetSchema overloads.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.MySql.Internal;
using GrapeCity.Enterprise.Data.DataSource.MySql;
using Microsoft.Extensions.Logging.Abstractions;
using System.Data;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.MySql
{
	[ProviderInfoAttribute(typeof(MySqlAdapterProviderInfo))]
	public class GcMySqlAdapterConnection : DbConnectionWrap<MySqlAdapterConnectionImpl, MysqlAdapterCommandImpl, GCDbParameter>, IGetUnifiedSchema
	{
		public GcMySqlAdapterConnection() { }
		public GcMySqlAdapterConnection(string connectionString) : base(connectionString) { }

		/// <summary>
		/// Each call gives a new command wrapper tied to this connection.
		/// </summary>
		protected override DbCommandWrap<MySqlAdapterConnectionImpl, MysqlAdapterCommandImpl, GCDbParameter> CreateDbCommandWrap()
			=> new GcMySqlAdapterCommand(this);

		protected override MySqlAdapterConnectionImpl CreateInnerConnection()
		=> new MySqlAdapterConnectionImpl();

		protected override MySqlAdapterConnectionImpl CreateInnerConnection(string connectionString) 
			=> new MySqlAdapterConnectionImpl(connectionString);

		DataTable IGetUnifiedSchema.GetSchema()
			=> this.GetSchema();

		/// <summary>
		/// This overload forwards null restrictions, so the whole collection is requested.
		/// </summary>
		DataTable IGetUnifiedSchema.GetSchema(string collectionName)
			=> this.GetSchema(collectionName, null);

		DataTable IGetUnifiedSchema.GetSchema(string collectionName, string[] restrictionValues)
			=> this.GetSchema(collectionName, restrictionValues);
	}
}
