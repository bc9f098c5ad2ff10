/*
 * Links users to roles under a pair of string keys. It answers which roles a user has and which
 * users hold a role, and it changes links from either side.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IUserRoleManagementService : IModelManagementServiceForDoubleKeys<string, string, UserRoleModel, UserRoleModel>
    {
        /// <summary>
        /// includePermissions defaults to true, so callers that need only role data must pass
        /// false.
        /// </summary>
        Task<IEnumerable<RoleBizModel>> GetRolesByUserIdAsync(string userId, bool includePermissions = true);
        Task<IEnumerable<string>> GetRoleNamesByUserIdAsync(string userId);
        Task<IEnumerable<string>> GetGlobalRoleNamesByUserIdAsync(string userId);
        /// <summary>
        /// 查询拥有指定角色的用户
        /// </summary>
        /// <param name="roleId">角色id</param>
        /// <returns>用户信息</returns>
        Task<IEnumerable<UserModel>> GetUsersByRoleIdAsync(string roleId);
        Task<IEnumerable<UserModel>> GetUsersByRoleNameAsync(string roleName);
        Task DeleteByUserIdAsync(string userId);
        Task DeleteByRoleIdAsync(string roleId);

        /// <summary>
        /// A user's global roles are updated with a collection for that user, given either as role
        /// ids or as role names.
        /// </summary>
        Task UpdateUserGlobalRolesByIdAsync(string userId, IEnumerable<string> roleIds);
        Task UpdateUserGlobalRolesByNameAsync(string userId, IEnumerable<string> roleNames);

        /// <summary>
        /// Role-side changes take one role id and a collection of user ids.
        /// </summary>
        Task AddRoleUsersAsync(string roleId,IEnumerable<string> userIds);
        Task RemoveRoleUsersAsync(string roleId, IEnumerable<string> userIds);
        Task UpdateRoleUsersAsync(string roleId, IEnumerable<string> userIds);
    }
}
