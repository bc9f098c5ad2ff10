/*
 * String-keyed user service that finds users, manages passwords and enabled state, stores custom
 * properties and handles each user's default tenant.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
using GrapeCity.Enterprise.Identity.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IUserManagementService : IModelManagementService<string, UserModel, UserBizModel>
    {
        /// <summary>
        /// These lookups default the provider to "local", so an external user is only found when
        /// its provider is passed.
        /// </summary>
        Task<UserModel> FindByNameAsync(string name, string provider = "local");
        Task<UserModel> FindByEmailAsync(string email, string provider = "local");
        Task<UserModel> FindByMobileAsync(string mobile, string provider = "local");
        Task EnableAsync(string id, bool enable);
        Task<bool> VerifyPassword(string id, string password);
        Task ChangePasswordAsync(string id,string password);
        Task<bool> CheckPasswordAsync(string id, string password);
        Task<UserModel> AddUserAsync(UserViewModel model);
        /// <summary>
        /// Custom properties map a key to several string values, and the second overload also takes
        /// a tenant id and role strings.
        /// </summary>
        Task UpdateUserAsync(UserModel user, IDictionary<string, IEnumerable<string>> customProperties);
        Task UpdateUserAsync(UserModel user, string tenantId, IEnumerable<string> roles, IDictionary<string, IEnumerable<string>> customProperties);
        /// <summary>
        /// External users can be added or updated from id, name and provider strings or from an
        /// IExternalUserDescriptor.
        /// </summary>
        Task<UserModel> AddOrUpdateAsync(string id, string name, string provider);
        Task<UserModel> AddOrUpdateAsync(IExternalUserDescriptor userDescriptor);
        Task<IEnumerable<string>> GetInvalidUserIdsAsync(IEnumerable<string> userIds);
        Task<IEnumerable<string>> GetUserPermissionsAsync(string id);
        Task<IEnumerable<UserBizModel>> GetAllNonTenantUsersAsync();
        /// <summary>
        /// The default-tenant methods also default the provider to "local".
        /// </summary>
        Task<TenantModel> GetDefaultTenantAsync(string userId, string userProvider = "local");
        Task SetDefaultTenantAsync(string userId, string tenantId, string userProvider = "local");
        Task RemoveDefaultTenantAsync(string userId, string userProvider = "local");
        Task<bool> IsSystemAdminAsync(string userId);
    }
}
