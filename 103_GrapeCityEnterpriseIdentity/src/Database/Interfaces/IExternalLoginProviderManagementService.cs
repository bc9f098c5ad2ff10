/*
 * Declares the external login provider storage contract, keyed by string, with one type as both
 * stored and business model. It adds typed reads of per-provider settings and a sync of a
 * provider's users, roles and organizations. It also has per-provider queries that return those
 * entries as message objects.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IExternalLoginProviderManagementService: IModelManagementService<string, ExternalLoginProviderModel,ExternalLoginProviderModel>
    {
        /// <summary>
        /// The three typed readers differ only in return type, and their fallback parameters
        /// default to null, 0L and false.
        /// </summary>
        Task<string> Text(string provider, string settingType, string defaultValue = null);
        Task<long> Number(string provider, string settingType, long defaultValue = 0L);
        Task<bool> Boolean (string provider, string settingType, bool defaultValue = false);

        Task SyncProviderDataAsync(string name, IEnumerable<IExternalUser> users, IEnumerable<IExternalRole> roles, IEnumerable<IExternalOrganization> orgs);

        Task<IEnumerable<ExternalMessageUser>> GetExternalMessageProviderUsersAsync(string providerName);

        Task<IEnumerable<ExternalMessageRole>> GetExternalMessageProviderRolesAsync(string providerName);

        Task<IEnumerable<ExternalMessageOrganization>> GetExternalMessageProviderOrganizationsAsync(string providerName);
    }
}
