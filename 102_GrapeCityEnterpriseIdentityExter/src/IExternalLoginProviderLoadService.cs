/*
 * Contract for loading providers, with an optional forced reload, listing the available provider
 * names and fetching one provider by name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider
{
    public interface IExternalLoginProviderLoadService
    {
        Task LoadProvidersAsync(bool forceReload = false);

        IEnumerable<string> AvailableProviders { get; }

        Task<IExternalLoginProvider> GetProviderAsync(string providerName);
    }
}
