/*
 * Reads and maintains permission records through the database context. Reads treat only enabled
 * rows as existing, and they match names without regard to case by trimming and upper-casing both
 * sides. The business-model variants forward to the plain methods, because both model types are
 * PermissionModel. Queries that take a Func predicate load the enabled rows into memory and filter
 * them there, while name lookups compare inside the database. LoadCustomRolesAsync syncs custom
 * roles into permissions: it inserts missing ones, grants them to roles chosen by action flags,
 * sets Enabled on existing custom permissions, and saves once at the end.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Initializer;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    /// <summary>
    /// 用户权限数据库管理服务
    /// </summary>
    public class PermissionManagementService : ModelManagementServiceBase<string, PermissionModel, PermissionModel>, IPermissionManagementService
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public PermissionManagementService(ISDbContext dbContext)
            : base(dbContext) 
        { 
        }

        /// <summary>
        /// 获取全部权限
        /// </summary>
        /// <returns>全部权限</returns>
        public override async Task<IEnumerable<PermissionModel>> GetAllAsync(Func<PermissionModel, bool> predicate = null)
        {
            // The predicate is a delegate rather than an expression, so it can only run in memory
            // after every enabled row has been loaded.
            var models = await DbContext.Permissions.Where(p => p.Enabled).ToListAsync();
            return predicate != null ? models.Where(predicate) : models;
        }

        /// <summary>
        /// 获取全部业务权限
        /// </summary>
        /// <param name="predicate">筛选条件</param>
        /// <returns>全部权限</returns>
        public override Task<IEnumerable<PermissionModel>> GetAllBizModelsAsync(Func<PermissionModel, bool> predicate = null)
        {
            return GetAllAsync(predicate);
        }

        /// <summary>
        /// 根据权限名字查找
        /// </summary>
        /// <param name="key">权限名称</param>
        /// <returns>权限模型，找不到则返回null</returns>
        public override async Task<PermissionModel> FindAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                return null;

            // Both the key and the stored name are upper-cased, so " read " matches a stored
            // "Read". Disabled permissions are treated as not found.
            var upperName = key.Trim().ToUpper();
            return await DbContext.Permissions.FirstOrDefaultAsync(p => p.Enabled && p.Name.ToUpper() == upperName);
        }

        /// <summary>
        /// 根据权限业务名字查找
        /// </summary>
        /// <param name="key">权限名称</param>
        /// <returns>权限模型，找不到则返回null</returns>
        public override Task<PermissionModel> FindBizModelAsync(string key)
        {
            return FindAsync(key);
        }

        /// <summary>
        ///  获取排序的第一个权限，以指定条件筛选序列的元素
        /// </summary>
        /// <param name="predicate">筛选条件</param>
        /// <returns>权限</returns>
        public override PermissionModel FirstOrDefault(Func<PermissionModel, bool> predicate = null)
        {
            if (predicate != null) 
            {
                // AsEnumerable moves evaluation into memory so the delegate can run, which means
                // enabled rows are read until one matches.
                return DbContext.Permissions.Where(p => p.Enabled).AsEnumerable().FirstOrDefault(predicate);
            }
            // No ordering is applied, so the database decides which enabled row comes first.
            return DbContext.Permissions.FirstOrDefault(p => p.Enabled);
        }

        /// <summary>
        ///  获取排序的第一个权限，以指定条件筛选序列的元素
        /// </summary>
        /// <param name="predicate">筛选条件</param>
        /// <returns>权限</returns>
        public override PermissionModel FirstOrDefaultBizModel(Func<PermissionModel, bool> predicate = null)
        {
            return FirstOrDefault(predicate);
        }

        /// <summary>
        /// 指定权限是否存在
        /// </summary>
        /// <param name="key">权限标识参数</param>
        /// <returns>权限是否存在</returns>
        public override async Task<bool> ExistsAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                return false;

            var upperName = key.Trim().ToUpper();
            // Uses the same name rule as FindAsync. A disabled permission counts as absent.
            return await DbContext.Permissions.AnyAsync(p => p.Enabled && p.Name.ToUpper() == upperName);
        }

        public override async Task<bool> ExistsAsync(Func<PermissionModel, bool> filter)
        {
            // Loads every enabled permission and then applies the filter in memory.
            return (await DbContext.Permissions.Where(p => p.Enabled).ToListAsync()).Any(filter);
        }

        /// <summary>
        /// 获取权限数量
        /// </summary>
        /// <param name="predicate">筛选条件</param>
        /// <returns>权限数量</returns>
        public override Task<int> CountAsync(Func<PermissionModel, bool> predicate = null)
        {
            return Task.Run(() =>
            {
                if (predicate != null)
                {
                    // Only enabled rows are counted, and the delegate filter runs in memory after
                    // they are loaded.
                    return _dbContext.Set<PermissionModel>().Where(p => p.Enabled).AsEnumerable().Count(predicate);
                }

                return _dbContext.Set<PermissionModel>().Count(p => p.Enabled);
            });
        }

        /// <summary>
        /// 获取指定权限名称的权限
        /// </summary>
        /// <param name="name">指定的权限名称</param>
        /// <returns>返回指定权限名称的权限</returns>
        public async Task<PermissionModel> FindByNameAsync(string name)
        {
            // Returns null for a blank name without querying. Otherwise it matches like FindAsync.
            if (string.IsNullOrWhiteSpace(name))
                return null;

            var upperName = name.Trim().ToUpper();
            return await DbContext.Permissions.FirstOrDefaultAsync(p => p.Enabled && p.Name.ToUpper() == upperName);
        }

        /// <summary>
        /// 查找所有有效的权限
        /// </summary>
        /// <returns>所有有效的权限</returns>
        public Task<IEnumerable<PermissionModel>> FindEnabledPermissionsAsync()
        {
            return Task.Run(() =>
            {
                // AsEnumerable does not run the query, so it executes when the caller enumerates
                // the result, not inside Task.Run. The rows are untracked, so edits to them are
                // not saved.
                return DbContext.Permissions.AsNoTracking().Where(p => p.Enabled).AsEnumerable();
            });
        }

        /// <summary>
        /// 获取指定的权限列表中所有无效的权限
        /// </summary>
        /// <param name="permissions">权限名称列表</param>
        /// <returns>所有无效权限</returns>
        public async Task<IEnumerable<string>> GetInvalidPermissionsAsync(IEnumerable<string> permissions)
        {
            // Null or empty input yields an empty result.
            if (permissions.IsNullOrEmpty())
                return Enumerable.Empty<string>();

            // Enabled names are loaded once so that every input name can be checked in memory.
            var validPermissions = await DbContext.Permissions.AsNoTracking().Where(p => p.Enabled).ToListAsync();
            // Blank entries are dropped and the rest are trimmed. A name is kept when no enabled
            // permission matches it ignoring case. For ["read", " Write ", ""] with only "READ"
            // enabled, the result is ["Write"]. Duplicates are kept and evaluation is deferred.
            return permissions.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()).Where(p =>
            {
                return !validPermissions.Any(pm =>
                {
                    return pm.Name != null && pm.Name.ToUpper() == p.ToUpper();
                });
            });
        }

        /// <summary>
        /// 根据自定义角色载入权限
        /// </summary>
        /// <param name="customRoles">所有自定义角色</param>
        public async Task LoadCustomRolesAsync(IEnumerable<CustomRole> customRoles)
        {
            // Records whether any change was staged, so that SaveChangesAsync runs only when
            // needed.
            var anyAdded = false;
            // Loaded with tracking and including disabled rows. A role whose permission exists but
            // is disabled is therefore not added again, and the Enabled changes made below are
            // saved.
            var allPermissions = await DbContext.Permissions.ToListAsync();
            var allRolePermissions = await DbContext.RolePermissions.AsNoTracking().ToListAsync();
            // Null roles and roles with blank names are dropped. Each remaining role is copied
            // through the CustomRole constructor.
            var validRoles = customRoles == null ?
                new List<CustomRole>() :
                customRoles.Where(r => r != null && !string.IsNullOrWhiteSpace(r.Name)).Select(r => new CustomRole(r)).ToList();

            //添加权限
            var addedRoles = validRoles.Where(r => !allPermissions.Any(p => p.Name.Equals(r.Name, StringComparison.OrdinalIgnoreCase)));
            // addedRoles is a deferred query over the snapshot in allPermissions. It is enumerated
            // several times, and inserting new permissions does not change the snapshot, so the
            // results stay the same.
            if (addedRoles.Any())
            {
                await DbContext.Permissions.AddRangeAsync(addedRoles.Select(r => r.AsPermission()));

                var allAddedUserPermissions = new List<RolePermissionModel>();
                foreach (var addedRole in addedRoles)
                {
                    var assignRoleIds = new List<string>();
                    // A role with no action gets a permission row but is granted to no role.
                    if (addedRole.Actions.Key != CustomRoleActions.None)
                    {
                        if (addedRole.Actions.Key.HasFlag(CustomRoleActions.AssignToAllUsers))
                        {
                            // AssignToAllUsers takes precedence, and the other flags are not
                            // checked.
                            assignRoleIds.AddRange(DbContext.Roles.AsNoTracking().Select(r => r.Id));
                        }
                        else
                        {
                            if (addedRole.Actions.Key.HasFlag(CustomRoleActions.AssignToSysAdmins))
                            {
                                assignRoleIds.Add(RoleStorageConsts.RoleAdmin.Id);
                            }

                            if (addedRole.Actions.Key.HasFlag(CustomRoleActions.AssignToOrgAdmins))
                            {
                                var orgAdminName = RoleStorageConsts.RoleOrgAdminName.ToUpper();
                                // Every role whose name equals the organisation admin name,
                                // ignoring case, is included.
                                assignRoleIds.AddRange(DbContext.Roles.AsNoTracking().Where(r => r.Name.ToUpper() == orgAdminName).Select(r => r.Id));
                            }

                            if (!addedRole.Actions.Value.IsNullOrEmpty())
                            {
                                // The listed permission names are upper-cased to match the
                                // upper-cased names in rolePermissions.
                                var checkPermissions = addedRole.Actions.Value.Where(v => !string.IsNullOrWhiteSpace(v)).Select(v => v.Trim().ToUpper()).ToList();
                                // Maps each role id to the permissions it held before this call.
                                // Grants added in this run are not considered.
                                var rolePermissions = allRolePermissions.GroupBy(rp => rp.RoleId, rp => rp.PermissionName.ToUpper()).ToDictionary(rp => rp.Key, rp => rp.AsEnumerable());
                                // When both flags are set, Any wins. For the check list [A, B], a
                                // role holding only A qualifies under Any, but only a role holding
                                // both qualifies under All.
                                if (addedRole.Actions.Key.HasFlag(CustomRoleActions.AssignToUsersWithAnyOfTheSpecifiedRoles))
                                {
                                    var assignIds = rolePermissions.Where(d => d.Value.Intersect(checkPermissions).Any()).Select(d => d.Key);
                                    assignRoleIds.AddRange(assignIds);
                                }
                                else if (checkPermissions.Any() && addedRole.Actions.Key.HasFlag(CustomRoleActions.AssignToUsersWithAllOfTheSpecifiedRoles))
                                {
                                    // The checkPermissions.Any() guard matters here, because All
                                    // over an empty list would match every role.
                                    var assignIds = rolePermissions.Where(d => checkPermissions.All(p => d.Value.Contains(p))).Select(rp => rp.Key);
                                    assignRoleIds.AddRange(assignIds);
                                }
                            }
                        }

                        if (assignRoleIds.Any())
                        {
                            // Distinct removes ids that more than one flag picked, such as the
                            // admin role chosen both by flag and by permission match.
                            allAddedUserPermissions.AddRange(assignRoleIds.Distinct().Select(id => new RolePermissionModel(id, addedRole.Name)));
                        }
                    }
                }

                if (allAddedUserPermissions.Any())
                {
                    await DbContext.RolePermissions.AddRangeAsync(allAddedUserPermissions);
                }
                // Set even when no role permissions were added, because the permission inserts
                // still need saving.
                anyAdded = true;
            }

            //设置权限自定义状态
            var customPermissions = allPermissions.Where(p => p.IsCustomPermission);
            // Permissions inserted in this call are not in the snapshot, so only pre-existing
            // custom permissions are updated. A permission whose role is no longer supplied is
            // disabled, not deleted.
            if (customPermissions.Any())
            {
                foreach (var customPermission in customPermissions)
                {
                    customPermission.Enabled = validRoles.Any(r => r.Name.Equals(customPermission.Name, StringComparison.OrdinalIgnoreCase));
                }

                // Every custom permission is marked modified, whether or not its Enabled value
                // changed.
                DbContext.Permissions.UpdateRange(customPermissions);
                anyAdded = true;
            }

            if (anyAdded)
            {
                // One save commits the new permissions, the role grants and the Enabled updates
                // together.
                await DbContext.SaveChangesAsync();
            }
        }
    }
}
