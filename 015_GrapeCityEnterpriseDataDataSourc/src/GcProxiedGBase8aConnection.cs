/*
 * Opens GBase8a connections through an IProxyProvider and issues GcProxiedGBase8aCommand objects.
 * The attribute ties it to ProxiedGBase8aProviderInfo, whose quoting rules those commands use for
 * parameter names.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Proxied.GBase8a
{
    [ProviderInfoAttribute(typeof(ProxiedGBase8aProviderInfo))]
    public class GcProxiedGBase8aConnection : ProxiedDbConnectionWrap<GcProxiedGBase8aCommand>
    {
        public GcProxiedGBase8aConnection(string connectionString, IProxyProvider proxy) : base(connectionString, proxy)
        {

        }
    }
}
