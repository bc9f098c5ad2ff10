/*
 * Declares the external user storage contract, keyed by string, mapping ExternalUserModel rows to
 * ExternalUserBizModel. Users are found by provider name plus user id, or listed by provider, in
 * either form. Further members read and write a user's roles and organizations and test
 * organization membership.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IExternalUserManagementService : IModelManagementService<string, ExternalUserModel, ExternalUserBizModel>
    {
        Task<ExternalUserModel> FindByProviderAndIdAsync(string providerName, string userId);

        Task<ExternalUserBizModel> FindBizModelByProviderAndIdAsync(string providerName, string userId);

        Task<IEnumerable<ExternalUserModel>> GetUsersByProviderNameAsync(string providerName);

        Task<IEnumerable<ExternalUserBizModel>> GetBizModelUsersByProviderNameAsync(string providerName);

        /// <summary>
        /// Roles are read for one organization, but AddOrUpdateExternalUserRolesAsync writes them
        /// without an organization id.
        /// </summary>
        Task<IEnumerable<string>> GetExternalUserRolesAsync(string userId, string providerName, string organizationId);
        Task<IEnumerable<TenantBizModel>> GetExternalUserOrganizationsAsync(string userId, string providerName);

        Task AddOrUpdateExternalUserRolesAsync(string userId, string providerName, IEnumerable<string> roles);
        Task AddOrUpdateExternalUserOrganizationsAsync(string userId, string providerName, IEnumerable<string> organizations);

        Task<bool> IsExternalUserInOrganizationAsync(string userId, string providerName, string organizationId);
    }
}
