/*
 * Contract that each external login provider implements. It exposes the provider's name,
 * description, configuration and feature flags. It also has async calls that fetch users, roles
 * and organizations, build QR-code login data for a given identity URL, and send an
 * ExternalMessage.
 */
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ExternalLoginProvider
{
    public interface IExternalLoginProvider
    {
        string ProviderName { get; }

        string Description { get; }

        ConfigurationCollection Config { get; }

        bool EnableQRCodeLogin { get; }

        bool EnableSendingMessage { get; }

        bool EnableAutoSync { get; }

        int AutoSyncInterval { get; }

        Task<IEnumerable<IExternalUser>> GetAllUsersAsync();

        Task<IExternalUser> GetUserAsync(string userId, string accessToken);

        Task<IEnumerable<IExternalRole>> GetAllRolesAsync();

        Task<IEnumerable<IExternalOrganization>> GetAllOrganizationsAsync();

        Task<JObject> GenerateQRCodeLoginDataAsync(string identityUrl);

        Task<SendMessageResponse> SendMessageAsync(ExternalMessage message);
    }
}
