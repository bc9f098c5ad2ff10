using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.ClickHouse;

/// <summary>
/// The proxied ClickHouse connection: every call goes through the JDBC proxy service.
/// </summary>
[ProviderInfoAttribute(typeof(ProxiedClickHouseProviderInfo))]
public class GcProxiedClickHouseConnection : ProxiedDbConnectionWrap<GcProxiedClickHouseCommand>
{
    public GcProxiedClickHouseConnection(string connectionString, IProxyProvider proxy) : base(connectionString, proxy)
    {
    }
}
