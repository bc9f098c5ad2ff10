/*
 * Postgres provider information with "TimeScale" as the provider and display name and "RDBMS" as
 * the category.
 */
using GrapeCity.Enterprise.Data.DataSource.Postgres.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.Timescale
{
    public class GcTimescaleProviderInfo : PostgresProviderInfo
    {
        public override string ProviderName => "TimeScale";
        public override string DisplayName => "TimeScale";
        public override string Category => "RDBMS";
    }
}
