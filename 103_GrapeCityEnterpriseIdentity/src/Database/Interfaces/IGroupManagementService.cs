/*
 * Declares the group storage contract, keyed by string, with GroupModel as both stored and
 * business model. Its members navigate a hierarchy of parents, subgroups and paths, and rename or
 * re-parent groups.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface IGroupManagementService: IModelManagementService<string, GroupModel, GroupModel>
    {
        Task<GroupModel> FindAsync(string name, string parentGroupId);
        Task<GroupModel> FindRootGroupAsync();

        Task<IEnumerable<GroupModel>> FindByNameAsync(string name);

        Task<IEnumerable<GroupModel>> FindSubGroupsAsync(string groupId);

        Task<GroupModel> FindByPathAsync(string path);

        Task<IEnumerable<GroupModel>> FindByPathsAsync(IEnumerable<string> paths);

        Task<string> GetPathAsync(string id);

        Task RenameAsync(string groupId, string newName);

        Task ChangeParentAsync(string groupId, string newParentId);

        /// <summary>
        /// Both tree builders take an optional parent node that defaults to null, and differ in
        /// taking a group id or an already loaded group.
        /// </summary>
        Task<GroupTreeNode> GenerateGroupTreeAsync(string groupId, GroupTreeNode parent = null);

        Task<GroupTreeNode> GenerateGroupTreeAsync(GroupModel group, GroupTreeNode parent = null);

    }
}
