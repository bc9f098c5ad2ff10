using System.Collections.Generic;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;

namespace GrapeCity.Enterprise.Identity.SecurityProvider
{
    /// <summary>
    /// A security provider checks a user's credentials against an outside user store and answers
    /// questions about the user through the token it hands out.
    /// </summary>
    public interface ISecurityProvider
    {
        string ProviderName { get; }

        /// <summary>
        /// Names of the user attributes this provider can return.
        /// </summary>
        IEnumerable<string> SupportedKeys { get; }

        IExternalUserContext GetAdminContext();

        /// <summary>
        /// Returns null when the credentials are refused.
        /// </summary>
        Task<string> GenerateTokenAsync(string username, string password, object customizedParam = null);

        Task<bool> ValidateTokenAsync(string token);

        Task<IExternalUserContext> GetUserContextAsync(string token);

        Task<IExternalUserDescriptor> GetUserDescriptorAsync(string token);

        Task DisposeTokenAsync(string token);

        Task<string[]> GetUserRolesAsync(string token);

        Task<string[]> GetUserOrganizationsAsync(string token);
    }
}
