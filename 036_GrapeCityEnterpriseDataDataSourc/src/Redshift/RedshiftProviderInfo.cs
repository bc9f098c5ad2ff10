/*
 * Reuses the Postgres provider information but reports "Redshift" as the provider and display name
 * and "RDBMS" as the category.
 */
using GrapeCity.Enterprise.Data.DataSource.Postgres.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.Redshift
{
    public class RedshiftProviderInfo : PostgresProviderInfo
    {
        public override string ProviderName => "Redshift";

        public override string DisplayName => "Redshift";

        public override string Category => "RDBMS";
    }
}
