using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.BigQuery;

/// <summary>
/// The proxied BigQuery connection: every call goes through the JDBC proxy service.
/// </summary>
[ProviderInfoAttribute(typeof(ProxiedBigQueryProviderInfo))]
public class GcProxiedBigQueryConnection : ProxiedDbConnectionWrap<GcProxiedBigQueryCommand>
{
    public GcProxiedBigQueryConnection(string connectionString, IProxyProvider proxy) : base(connectionString, proxy)
    {
    }
}
