using System.Collections.Generic;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Identity.SecurityProvider
{
    /// <summary>
    /// Entry point of a security provider plug-in: the identity service creates one instance of
    /// each implementing class it finds and builds providers from the stored settings.
    /// </summary>
    public interface ISecurityProviderFactory
    {
        string ProviderName { get; }

        string Description { get; }

        IEnumerable<ConfigurationItem> SupportedSettings { get; }

        Task<ISecurityProvider> CreateAsync(IEnumerable<ConfigurationItem> settings, ILogger logger);
    }
}
