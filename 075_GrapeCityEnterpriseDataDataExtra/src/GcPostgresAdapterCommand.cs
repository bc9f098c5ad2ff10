/*
 * Exposes the Postgres adapter command through the shared DbCommandWrap base, which delegates to a
 * PostgresAdapterCommandImpl taken from the inner connection's CreateCommand. GCDbParameter
 * parameters pass through unchanged, and array parameters are not converted. ProviderInfo returns
 * a new PostgresAdapterProviderInfo on each access.
 */
using System.Data.Common;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.Postgres.Internal;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Postgres
{
	public class GcPostgresAdapterCommand : DbCommandWrap<PostgresAdapterConnectionImpl, PostgresAdapterCommandImpl, GCDbParameter>
	{
		public GcPostgresAdapterCommand() : base()
		{       
		}
		public GcPostgresAdapterCommand(GcPostgresAdapterConnection connection) : base(connection)
		{
		}

		protected override bool NeedArrayParameterConversion => false;

		protected override ProviderInfoBase ProviderInfo => new PostgresAdapterProviderInfo();

		protected override PostgresAdapterCommandImpl CreateInnerCommand(PostgresAdapterConnectionImpl connection) => (PostgresAdapterCommandImpl)connection.CreateCommand();

		protected override GCDbParameter CreateInnerParameter(GCDbParameter genericParameter) => genericParameter;
	}
}
