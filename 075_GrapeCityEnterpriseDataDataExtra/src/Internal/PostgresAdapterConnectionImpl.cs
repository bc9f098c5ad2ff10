/*
 * Inner connection for the adapter. It opens a GcPostgresConnection, using the parameterless
 * constructor when the string is null or empty, and hands out PostgresAdapterCommandImpl commands
 * bound to itself.
 */
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataSource.Postgres;
using Npgsql;
using Belrovan.Data.Extraction.Adapter.Base;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Postgres.Internal
{
	public class PostgresAdapterConnectionImpl : AdapterConnectionBase<PostgresAdapterConnectionImpl>
	{
		public PostgresAdapterConnectionImpl() : base()
		{
		}
		public PostgresAdapterConnectionImpl(string connectionString) : base(connectionString)
		{
		}
		protected override DbConnection CreateInnerConnection(string connectionString)
		{
			if (string.IsNullOrEmpty(connectionString))
				return new GcPostgresConnection();
			return new GcPostgresConnection(connectionString);
		}

		protected override DbCommand CreateDbCommand() => new PostgresAdapterCommandImpl(this);
	}
}
