/*
 * Factory contract that exposes a provider's name, description and the configuration items it
 * accepts. It asynchronously builds an IExternalLoginProvider from the supplied settings, a logger
 * and an ITmpDataStore.
 */
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider
{
    public interface IExternalLoginProviderFactory
    {
        string ProviderName { get; }

        string Description { get; }

        IEnumerable<ConfigurationItem> SupportedSettings { get; }

        Task<IExternalLoginProvider> CreateAsync(IEnumerable<ConfigurationItem> settings, ILogger logger, ITmpDataStore tmpDataStore);
    }
}
