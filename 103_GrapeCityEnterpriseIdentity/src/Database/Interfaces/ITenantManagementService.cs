/*
 * Declares the tenant service contract on top of the generic string-keyed model service. It covers
 * tenants and their users, roles, role members and role permissions, custom tenant properties and
 * their values, the tenant tree, and per-plugin tenant settings. A tenant is addressed either by
 * id or by a path string, and FindTenantIdByPathAsync and GetIdPathByIdAsync convert between the
 * two. Most reads return biz models, while adding a tenant, a tenant property or tenant roles
 * returns the stored model types.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface ITenantManagementService : IModelManagementService<string, TenantModel, TenantBizModel>
    {
        /// <summary>
        /// The optional predicate filters stored TenantModel entries and defaults to null.
        /// </summary>
        Task<IEnumerable<TenantBizModel>> GetAllBizModelWithPropsAsync(Func<TenantModel, bool> predicate = null);
        /// <summary>
        /// Creation takes a dedicated create model and returns the stored TenantModel rather than a
        /// biz model.
        /// </summary>
        Task<TenantModel> AddAsync(TenantCreateModel model);
        Task UpdateAsync(string tenantId, TenantUpdateModel model);

        /// <summary>
        /// includeSubTenantUsers defaults to false, so by default only the tenant's own users are
        /// requested.
        /// </summary>
        Task<IEnumerable<UserModel>> GetTenantUserModelsAsync(string tenantId, bool includeSubTenantUsers = false);
        Task<IEnumerable<UserBizModel>> GetTenantUsersAsync(string tenantId, bool includeSubTenantUsers = false);
        Task<IEnumerable<UserBizModel>> AddTenantUsersAsync(string tenantId, IEnumerable<string> userIds);
        Task<IEnumerable<UserBizModel>> SetTenantUsersAsync(string tenantId, IEnumerable<string> userIds);
        Task<IEnumerable<UserBizModel>> GetNonTenantUsersAsync(string tenantId);
        Task DeleteTenantUserAsync(string tenantId, string userId);
        Task DeleteTenantUsersAsync(string tenantId, IEnumerable<string> userIds);

        /// <summary>
        /// Finds one tenant for a user, by tenant id here or by tenant path in the next method.
        /// </summary>
        Task<TenantBizModel> GetUserTenantInfoByIdAsync(string userId, string tenantId);
        Task<TenantBizModel> GetUserTenantInfoByPathAsync(string userId, string tenantPath);
        /// <summary>
        /// sort defaults to false, so ordering is only requested when the caller passes true.
        /// </summary>
        Task<IEnumerable<TenantBizModel>> GetUserTenantsInfoAsync(string userId, bool sort = false);
        /// <summary>
        /// The result maps string keys to collections of role strings for the given user.
        /// </summary>
        Task<Dictionary<string, IEnumerable<string>>> GetUserTenantRolesAsync(string userId);

        /// <summary>
        /// Built-in properties are left out unless includeBuiltInProps is true.
        /// </summary>
        Task<IEnumerable<TenantPropModel>> GetAllTenantPropsAsync(bool includeBuiltInProps = false);
        Task<TenantPropModel> FindTenantPropAsync(string tenantPropId);
        Task<bool> TenantPropExistsAsync(string tenantPropId);
        Task<bool> TenantPropWithNameExistsAsync(string tenantPropName);
        Task<TenantPropModel> AddTenantPropAsync(TenantPropInfoModel model);
        Task<TenantPropModel> UpdateTenantPropAsync(string tenantPropId, TenantPropInfoModel model);
        /// <summary>
        /// Deletion takes the whole property model rather than an id, and returns a
        /// TenantPropModel.
        /// </summary>
        Task<TenantPropModel> DeleteTenantPropAsync(TenantPropModel model);

        Task<IEnumerable<TenantPropValueModel>> GetTenantPropValuesAsync(string tenantId, string tenantPropId);
        /// <summary>
        /// Values are passed and returned as collections, so one tenant property can hold several
        /// string values for a tenant.
        /// </summary>
        Task<IEnumerable<TenantPropValueModel>> AddOrUpdateTenantPropValuesAsync(string tenantId, string tenantPropId, IEnumerable<string> values);
        Task<IEnumerable<TenantPropValueModel>> DeleteTenantPropValuesAsync(string tenantId, string tenantPropId);

        Task<IEnumerable<TenantBizModel>> GetAncestorTenantsAsync(string tenantId);
        /// <summary>
        /// includeSelf defaults to false, so the given tenant is only in the result when the caller
        /// asks for it.
        /// </summary>
        Task<IEnumerable<TenantBizModel>> GetAllSubTenantsAsync(string tenantId, bool includeSelf = false);
        Task<bool> IsSubTenantAsync(string tenantId, string subTenantId);

        Task<RoleBizModel> GetTenantRoleAsync(string tenantId, string roleId);
        Task<RoleBizModel> GetTenantRoleByNameAsync(string tenantId, string roleName);
        Task<IEnumerable<RoleBizModel>> GetTenantRolesAsync(string tenantId, bool includeSubTenantRoles = false);
        /// <summary>
        /// Two overloads share this name: the parameterless one returns role biz models, and the
        /// other takes a tenant id and role strings and returns strings.
        /// </summary>
        Task<IEnumerable<RoleBizModel>> GetNonTenantRolesAsync();
        Task<IEnumerable<string>> GetNonTenantRolesAsync(string tenantId, IEnumerable<string> roles);
        Task<IEnumerable<RoleModel>> AddTenantRolesAsync(string tenantId, IEnumerable<string> roleNames);
        Task DeleteTenantRoleAsync(string tenantId, string roleId);
        Task DeleteTenantRolesAsync(string tenantId, IEnumerable<string> roleIds);

        Task<TenantBizModel> FindBizModelByPathAsync(string tenantPath);
        /// <summary>
        /// This has the same sort flag, defaulting to false, as GetUserTenantsInfoAsync.
        /// </summary>
        Task<IEnumerable<TenantBizModel>> FindBizModelsByPathsAsync(IEnumerable<string> tenantPaths, bool sort = false);
        Task<IEnumerable<TenantBizModel>> FindBizModelsByIdsAsync(IEnumerable<string> tenantIds);

        Task<string> FindTenantIdByPathAsync(string tenantPath);
        /// <summary>
        /// Takes a tenant id and an int offset, so the caller passes a relative amount rather than
        /// a target position.
        /// </summary>
        Task MoveTenantAsync(string tenantId, int offset);

        /// <summary>
        /// Role-user operations from here on always need both the tenant id and the role id, so a
        /// role is always handled within one tenant.
        /// </summary>
        Task<bool> HasTenantRoleAsync(string tenantId, string roleId);
        Task<bool> HasTenantUserAsync(string tenantId, string userId);
        Task<bool> HasTenantRoleUserAsync(string tenantId, string roleId, string userId);
        Task<IEnumerable<UserBizModel>> GetTenantRoleUsersAsync(string tenantId, string roleId);
        Task AddTenantRoleUsersAsync(string tenantId, string roleId, IEnumerable<string> userIds);
        Task UpdateTenantRoleUsersAsync(string tenantId, string roleId, IEnumerable<string> userIds);
        Task DeleteTenantRoleUserAsync(string tenantId, string roleId, string userId);
        Task DeleteTenantRoleUsersAsync(string tenantId, string roleId, IEnumerable<string> userIds);

        /// <summary>
        /// Permissions are read back as PermissionModel objects but written as plain strings.
        /// </summary>
        Task<IEnumerable<PermissionModel>> GetTenantRolePermissionsAsync(string tenantId, string roleId);
        Task UpdateTenantRolePermissionsAsync(string tenantId, string roleId, IEnumerable<string> permissions);

        /// <summary>
        /// Plugin-level methods take only a tenant and a plugin key, while single-setting methods
        /// also need a group key, and plugin settings are read and updated as a string dictionary.
        /// </summary>
        Task<IEnumerable<TenantSettingBizModel>> GetTenantSettingsAsync(string tenantId);
        Task<IDictionary<string,string>> GetTenantPluginSettingsAsync(string tenantId, string pluginKey);
        Task<TenantSettingBizModel> GetTenantSettingAsync(string tenantId, string pluginKey, string groupKey);
        Task<IEnumerable<TenantSettingBizModel>> UpdateTenantPluginSettingsAsync(string tenantId, string pluginKey, IDictionary<string, string> settings);
        Task<TenantSettingBizModel> AddOrUpdateTenantSettingAsync(string tenantId, string pluginKey, string groupKey, string text);
        Task<IEnumerable<TenantSettingBizModel>> DeleteTenantPluginSettingsAsync(string tenantId, string pluginKey);
        Task<TenantSettingBizModel> DeleteTenantSettingAsync(string tenantId, string pluginKey, string groupKey);
        /// <summary>
        /// Returns a string path for a tenant id and is the reverse lookup of
        /// FindTenantIdByPathAsync.
        /// </summary>
        Task<string> GetIdPathByIdAsync(string tenantId);
    }
}
