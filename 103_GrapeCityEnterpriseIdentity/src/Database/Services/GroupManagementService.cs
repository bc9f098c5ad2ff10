/*
 * Manages a tree of groups, each holding a parent id and a path of slash-separated names from the
 * root, such as "/Root/Sales". Adding, renaming and moving a group all derive its path from its
 * parent's. Rename and move rewrite the path prefix of the group and its descendants through
 * UpdateGroupPath, then make one SaveChangesAsync call. Names must be unique among siblings
 * ignoring case, only one group may have no parent, and lookups by name and path also ignore case.
 * GenerateGroupTreeAsync follows parent ids recursively to build a node tree.
 */
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public class GroupManagementService : ModelManagementServiceBase<string, GroupModel, GroupModel>, IGroupManagementService
    {
        public GroupManagementService(ISDbContext dbContext) : base(dbContext)
        {
        }

        /// <summary>
        /// Matches a child of the given parent by name, ignoring case. Returns null if either
        /// argument is blank, so it cannot find the root group.
        /// </summary>
        public Task<GroupModel> FindAsync(string name, string parentGroupId)
        {

            return Task.Run<GroupModel>(() =>
            {
                if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(parentGroupId))
                {
                    return DbContext.Groups.FirstOrDefault(g => g.ParentGroupId == parentGroupId && g.Name != null && g.Name.ToUpper() == name.ToUpper());
                }

                return null;
            });
        }

        public Task<IEnumerable<GroupModel>> FindByNameAsync(string name)
        {
            return Task.Run(() =>
            {
                if (!string.IsNullOrWhiteSpace(name))
                {
                    return DbContext.Groups.Where(g => (g.Name != null && g.Name.ToUpper() == name.ToUpper())).AsEnumerable();
                }
                
                return Enumerable.Empty<GroupModel>();
            });
        }

        /// <summary>
        /// Looks up the group with a fixed id by primary key, and yields null if no such row
        /// exists.
        /// </summary>
        public async Task<GroupModel> FindRootGroupAsync()
        {
            return await DbContext.Groups.FindAsync("49AB81A6-A925-4597-9B66-7F045D079601");
        }

        /// <summary>
        /// Rewrites the path of the group at oldPath and of every descendant by swapping the
        /// prefix. The changes are only staged, and the caller saves them.
        /// </summary>
        private void UpdateGroupPath(string oldPath, string newPath)
        {
            // Matching oldPath plus "/" keeps a sibling such as "/Root/AB" from being caught when
            // oldPath is "/Root/A".
            var subGroups = DbContext.Groups.Where(g => g.Path == oldPath || g.Path.StartsWith(oldPath + "/"));
            foreach (var group in subGroups)
            {
                // Example: oldPath "/Root/A", newPath "/Root/B"; "/Root/A/C" becomes "/Root/B" +
                // "/C".
                group.Path = newPath + group.Path.Substring(oldPath.Length);
            }
            DbContext.UpdateRange(subGroups);
        }

        public async Task RenameAsync(string groupId, string newName)
        {
            var group = await DbContext.Groups.FindAsync(groupId);
            if (group == null)
            {
                throw new InvalidOperationException($"Group with id '{groupId}' does not exist.");
            }

            // A parentless group is the only root, so no sibling can clash, and its path is just
            // "/" plus the new name.
            if (string.IsNullOrEmpty(group.ParentGroupId) && group.Name != newName)
            {
                group.Name = newName;
                DbContext.Groups.Update(group);
                UpdateGroupPath(group.Path, $"/{newName}");

                await DbContext.SaveChangesAsync();
                return;
            }

            // The sibling name check excludes the group itself, so renaming only the case of a
            // name passes it. The rename then goes ahead because the names differ.
            if (DbContext.Groups.Any(g => g.ParentGroupId == group.ParentGroupId && g.Name != null 
                && g.Name.ToUpper() == newName.ToUpper() && g.Id != groupId))
            {
                throw new InvalidOperationException($"Group '{newName}' already exists.");
            }

            if (group.Name != newName)
            {
                group.Name = newName;
                DbContext.Groups.Update(group);
                // Keeps everything up to and including the last slash and appends the new name, so
                // "/Root/A" becomes "/Root/" + newName.
                UpdateGroupPath(group.Path, group.Path.Substring(0, group.Path.LastIndexOf('/') + 1) + newName);

                await DbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// A parentless model becomes the root with path "/" + name, and is refused if a root
        /// already exists. Otherwise the parent must exist, the name must be free among its
        /// children ignoring case, and the path is the parent's path plus "/" + name.
        /// </summary>
        public override async Task AddAsync(GroupModel model)
        {
            if (string.IsNullOrEmpty(model.ParentGroupId))
            {
                if (DbContext.Groups.Any(g => string.IsNullOrEmpty(g.ParentGroupId)))
                {
                    throw new InvalidOperationException($"Root group already exists.");
                }
                else
                {
                    model.Path = $"/{model.Name}";
                    await base.AddAsync(model);
                    return;
                }
            }
            
            var newParent = await DbContext.Groups.FindAsync(model.ParentGroupId);
            if (newParent == null)
            {
                throw new InvalidOperationException($"Parent group with id '{model.ParentGroupId}' does not exist.");
            }

            if (DbContext.Groups.Any(g => g.ParentGroupId == model.ParentGroupId && g.Name.ToUpper() == model.Name.ToUpper()))
            {
                throw new InvalidOperationException($"Group '{model.Name}' already exists.");
            }

            model.Path = $"{newParent.Path}/{model.Name}";
            await base.AddAsync(model);
        }

        public async Task ChangeParentAsync(string groupId, string newParentId)
        {
            var group = await DbContext.Groups.FindAsync(groupId);
            if (group == null)
            {
                throw new InvalidOperationException($"Group with id '{groupId}' does not exist.");
            }

            var newParent = await DbContext.Groups.FindAsync(newParentId);
            if (newParent == null)
            {
                throw new InvalidOperationException($"Group with id '{newParentId}' does not exist.");
            }
            // Moving to the current parent returns before the cycle and name checks.
            if (group.ParentGroupId == newParentId)
            { 
                return; 
            }

            // Refuses a new parent that is the group itself or lies in its subtree, judged by path
            // prefix, because that would make a cycle.
            if (newParent.Id == group.Id || newParent.Path == group.Path || newParent.Path.StartsWith(group.Path + "/"))
            {
                throw new InvalidOperationException($"Group '{group.Name}' cannot be moved under itself or its own subgroup.");
            }

            if (DbContext.Groups.Any(g => g.ParentGroupId == newParentId && g.Name != null
                && g.Name.ToUpper() == group.Name.ToUpper() && g.Id != groupId))
            {
                throw new InvalidOperationException($"Group '{group.Name}' already exists.");
            }

            group.ParentGroupId = newParentId;
            DbContext.Groups.Update(group);
            // The new path is the parent's path plus the unchanged name. For example, group
            // "/Root/A/X" moved under "/Root/B" becomes "/Root/B/X", and its descendants follow.
            UpdateGroupPath(group.Path, $"{newParent.Path}/{group.Name}");

            await DbContext.SaveChangesAsync();
        }

        public Task<IEnumerable<GroupModel>> FindSubGroupsAsync(string groupId)
        {
            return Task.Run(() =>
            {
                return DbContext.Groups.Where(g => g.ParentGroupId == groupId).AsEnumerable();
            });
        }

        /// <summary>
        /// Builds the subtree depth-first with one query per group for its direct children, linking
        /// each child node to its parent node.
        /// </summary>
        public async Task<GroupTreeNode> GenerateGroupTreeAsync(GroupModel group, GroupTreeNode parent = null)
        {
            var groupTree = new GroupTreeNode(group.Id, group.Name, parent);
            var subGroups = DbContext.Groups.Where(g => g.ParentGroupId == group.Id);
            foreach (var subGroup in subGroups)
            {
                groupTree.Children.Add(await GenerateGroupTreeAsync(subGroup, groupTree));
            }

            return groupTree;
        }

        public async Task<GroupTreeNode> GenerateGroupTreeAsync(string groupId, GroupTreeNode parent = null)
        {
            var group = await DbContext.Groups.FindAsync(groupId);
            if (group == null)
            {
                throw new InvalidOperationException($"Group with id '{groupId}' does not exist.");
            }

            return await GenerateGroupTreeAsync(group, parent);
        }

        public async Task<string> GetPathAsync(string id)
        {
            var group = await DbContext.Groups.FindAsync(id);
            if (group == null)
            {
                throw new InvalidOperationException($"Group with id '{id}' does not exist.");
            }

            return group.Path;
        }

        public Task<GroupModel> FindByPathAsync(string path)
        {
            return Task.Run(() => 
            { 
                if (!string.IsNullOrWhiteSpace(path))
                {
                    return DbContext.Groups.FirstOrDefault(g => g.Path != null && g.Path.ToUpper() == path.ToUpper());
                }
                return null;
            });
        }

        public Task<IEnumerable<GroupModel>> FindByPathsAsync(IEnumerable<string> paths)
        {
            return Task.Run(() =>
            {
                if (paths.IsNullOrEmpty())
                {
                    return Enumerable.Empty< GroupModel>();
                }

                // Blank entries are dropped and the rest upper-cased, so matching against stored
                // paths ignores case.
                var upperPaths = paths.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.ToUpper());
                return DbContext.Groups.Where(g => (g.Path != null && upperPaths.Contains(g.Path.ToUpper()))).AsEnumerable();
            });
        }
    }
}
