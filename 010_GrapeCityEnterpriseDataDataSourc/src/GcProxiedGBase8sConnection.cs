using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.GBase8s;

/// <summary>
/// The proxied GBase8s connection.
/// </summary>
[ProviderInfoAttribute(typeof(ProxiedGBase8sProviderInfo))]
public class GcProxiedGBase8sConnection : ProxiedDbConnectionWrap<GcProxiedGBase8sCommand>
{
    public GcProxiedGBase8sConnection(string connectionString, IProxyProvider proxy) : base(connectionString, proxy)
    {
    }

    public override string[] GetDatabases()
    {
        var originCnnStr = UnderlyingConnection.ConnectionString;
        // Finds the first '/' after the scheme prefix, the one following host and port, and
        // removes it before listing databases; a string with none is used as it is.
        var nextDb = originCnnStr.IndexOf('/', "jdbc:gbasedbt-sqli://".Length);
        // This replaces the live connection string for the listing only; it is restored after.
        UnderlyingConnection.ConnectionString = nextDb < 0 ? originCnnStr : originCnnStr.Remove(nextDb, 1);
        try
        {
            return base.GetDatabases();
        }
        finally
        {
            UnderlyingConnection.ConnectionString = originCnnStr;
        }
    }
}
