using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.Db2;

/// <summary>
/// The proxied Db2 connection: every call goes through the JDBC proxy service.
/// </summary>
[ProviderInfoAttribute(typeof(ProxiedDb2ProviderInfo))]
public class GcProxiedDb2Connection : ProxiedDbConnectionWrap<GcProxiedDb2Command>
{
    public GcProxiedDb2Connection(string connectionString, IProxyProvider proxy) : base(connectionString, proxy)
    {
    }
}
