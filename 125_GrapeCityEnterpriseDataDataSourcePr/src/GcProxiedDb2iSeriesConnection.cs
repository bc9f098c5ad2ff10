using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.Db2iSeries;

/// <summary>
/// The proxied Db2iSeries connection: every call goes through the JDBC proxy service.
/// </summary>
[ProviderInfoAttribute(typeof(ProxiedDb2iSeriesProviderInfo))]
public class GcProxiedDb2iSeriesConnection : ProxiedDbConnectionWrap<GcProxiedDb2iSeriesCommand>
{
    public GcProxiedDb2iSeriesConnection(string connectionString, IProxyProvider proxy) : base(connectionString, proxy)
    {
    }
}
