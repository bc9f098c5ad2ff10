/*
 * Manages group membership under a pair of string keys and answers it in both directions. Callers
 * can ask which users a group has, as ids or as full models, or which groups a user belongs to, as
 * models, ids, names or paths. Membership changes take one group id and a collection of user ids.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IUserGroupManagementService : IModelManagementServiceForDoubleKeys<string, string, UserGroupModel, UserGroupModel>
    {
        Task<IEnumerable<string>> GetGroupUserIdsAsync(string groupId);
        Task<IEnumerable<UserModel>> GetGroupUsersAsync(string groupId);
        Task AddUsersToGroupAsync(string groupId, IEnumerable<string> userIds);
        Task RemoveUsersFromGroupAsync(string groupId, IEnumerable<string> userIds);
        Task UpdateGroupUsersAsync(string groupId, IEnumerable<string> userIds);
        Task<IEnumerable<GroupModel>> GetUserGroupsAsync(string userId);
        Task<IEnumerable<string>> GetUserGroupIdsAsync(string userId);
        Task<IEnumerable<string>> GetUserGroupNamesAsync(string userId);
        Task<IEnumerable<string>> GetUserGroupPathsAsync(string userId);
    }
}
