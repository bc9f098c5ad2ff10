/*
 * Reports "PostgresAdapter" as both the provider name and the display name.
 */
using GrapeCity.Enterprise.Data.DataSource.Common;
using Belrovan.Data.Extraction.Adapter.Base;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Postgres
{
	internal class PostgresAdapterProviderInfo : AdapterProviderInfoBase
	{
		public override string ProviderName => "PostgresAdapter";

		public override string DisplayName => "PostgresAdapter";
	}
}
