/*
 * Exposes what a provider manager factory assembles: provider config, the name-keyed registry of
 * loaded providers, the logger factory and the proxy provider.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataSource.Common.Proxy;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Data.DataSource.ProviderManager
{
    public interface IProviderManagerFactory
    {
        ProvidersConfig Config { get; }

        IReadOnlyDictionary<string, LoadedProviderInfo> LoadedProviders { get; }

        ILoggerFactory LoggerFactory { get; }

        IProxyProvider ProxyProvider { get; }
    }
}
