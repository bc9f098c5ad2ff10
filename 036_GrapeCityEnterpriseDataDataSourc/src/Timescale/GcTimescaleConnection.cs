/*
 * Behaves exactly like the Postgres connection; only its attribute points to
 * GcTimescaleProviderInfo instead of the Postgres provider info.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Postgres;

namespace GrapeCity.Enterprise.Data.DataSource.Timescale
{
    [ProviderInfoAttribute(typeof(GcTimescaleProviderInfo))]
    public class GcTimescaleConnection : GcPostgresConnection
    {
        public GcTimescaleConnection()
        { }
        public GcTimescaleConnection(string connectionString) : base(connectionString)
        { }
    }
}
