/*
 * Throws DataProviderServiceException with code 93004 and the provider name unless the provider
 * info reports direct-query support. Comparing with != true makes a null provider, or a null flag,
 * fail as well.
 */
using GrapeCity.Enterprise.Data.DataSource;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;

namespace Grapecity.Enterprise.Server.Dataset.Services.Interactions
{
    internal static class DirectQueryDataProviderChecker
    {
        public static void EnsureSupportDirectQuery(this ProviderInfoBase providerInfo)
        {
            if (providerInfo?.SupportDirectQuery != true)
            {
                throw new DataProviderServiceException(
                    93004,
                    "provider", providerInfo?.ProviderName, null);
            }
        }
    }
}
