/*
 * Declares the role storage contract, keyed by string, mapping RoleModel rows to RoleBizModel.
 * Lookups and listings let callers choose whether members and permissions are loaded, and a
 * parallel NonTenant family of listings exists. It also replaces a role's permissions, imports
 * roles and lists a role's permissions.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IRoleManagementService:IModelManagementService<string, RoleModel, RoleBizModel>
    {

        Task<RoleBizModel> FindAsync(string id, bool includePermissions = true);

        /// <summary>
        /// In both name lookups, tenantId defaults to null and includePermissions to true.
        /// </summary>
        Task<RoleBizModel> FindByNameAsync(string name, string tenantId = null, bool includePermissions = true);

        Task<IEnumerable<RoleBizModel>> FindByNamesAsync(IEnumerable<string> names, string tenantId = null, bool includePermissions = true);

        Task UpdateRolePermissionsAsync(string id, IEnumerable<string> permissions);

        Task<IEnumerable<RoleBizModel>> GetAllRolesWithMembersAsync();

        Task<IEnumerable<RoleBizModel>> GetAllRolesWithPermissionsAsync();

        /// <summary>
        /// Only this listing takes a predicate, which filters stored RoleModel rows.
        /// </summary>
        Task<IEnumerable<RoleBizModel>> GetAllRolesWithMembersAndPermissionsAsync(System.Func<RoleModel, bool> predicate=null);

        Task<IEnumerable<RoleBizModel>> GetAllRolesWithoutMembersAndPermissionsAsync();

        Task<IEnumerable<RoleBizModel>> GetAllNonTenantRolesWithMembersAsync();

        Task<IEnumerable<RoleBizModel>> GetAllNonTenantRolesWithPermissionsAsync();

        Task<IEnumerable<RoleBizModel>> GetAllNonTenantRolesWithMembersAndPermissionsAsync();

        Task<IEnumerable<RoleBizModel>> GetAllNonTenantRolesWithoutMembersAndPermissionsAsync();

        Task<IEnumerable<RoleBizModel>> GetAllNonTenantRolesOfUserAsync(string userId);

        Task<IEnumerable<RoleBizModel>> ImportRolesAsync(IEnumerable<RoleBizModel> models);

        Task<IEnumerable<PermissionModel>> GetRolePermissionsAsync(string id);
    }
}
