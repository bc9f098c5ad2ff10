using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.Kingbase;

/// <summary>
/// The proxied Kingbase connection: every call goes through the JDBC proxy service.
/// </summary>
[ProviderInfoAttribute(typeof(ProxiedKingbaseProviderInfo))]
public class GcProxiedKingbaseConnection : ProxiedDbConnectionWrap<GcProxiedKingbaseCommand>
{
    public GcProxiedKingbaseConnection(string connectionString, IProxyProvider proxy) : base(connectionString, proxy)
    {
    }
}
