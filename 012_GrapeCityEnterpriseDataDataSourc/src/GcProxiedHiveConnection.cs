/*
 * Proxied Hive connection, built from a connection string and proxy provider. The generic base
 * pairs it with GcProxiedHiveCommand and ProxiedHiveSchemaUnifier, and the attribute links it to
 * ProxiedHiveProviderInfo.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.Hive
{
    [ProviderInfoAttribute(typeof(ProxiedHiveProviderInfo))]
    public class GcProxiedHiveConnection : ProxiedDbConnectionWrap<GcProxiedHiveCommand, ProxiedHiveSchemaUnifier>
    {
        public GcProxiedHiveConnection(string connectionString, IProxyProvider proxy) : base(connectionString, proxy)
        {
        }
    }
}
