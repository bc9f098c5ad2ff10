/*
 * Reads roles from the database context and turns them into business models, with variants that
 * differ in whether they include permissions, member user ids or a tenant filter. Each variant
 * that includes permissions loads the role's permission rows, then loads the enabled permissions
 * separately and keeps only the role permissions whose name matches an enabled one, ignoring case.
 * Most read queries use AsNoTracking, so replacing a role's permission list changes only detached
 * objects and is not saved. The two write paths, UpdateRolePermissionsAsync and ImportRolesAsync,
 * stage their additions and removals on tracked sets and then call SaveChangesAsync once.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using GrapeCity.Enterprise.Identity.Extensions;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Database.Interfaces;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    /// <summary>
    /// Roles are keyed by string ids, and every query goes through the DbContext that the
    /// constructor passes to the base class.
    /// </summary>
    public class RoleManagementService : ModelManagementServiceBase<string, RoleModel, RoleBizModel>, IRoleManagementService
    {
        private readonly ILogger<RoleManagementService> _logger;

        public RoleManagementService(
            ISDbContext dbContext,
            ILogger<RoleManagementService> logger)
             : base(dbContext)
        {
            _logger = logger;
        }

        /// <summary>
        /// The predicate is a Func, not an Expression, so Where binds to Enumerable.Where: with a
        /// predicate, all roles and their permissions are loaded synchronously and filtered in
        /// memory, while without one the whole set is loaded asynchronously.
        /// </summary>
        public override async Task<IEnumerable<RoleBizModel>> GetAllBizModelsAsync(Func<RoleModel, bool> predicate = null)
        {
            //导出Role只需要rolemodel，没有必要导出userrole---Began
            List<RoleModel> roles = predicate == null
                ? await DbContext.Roles.AsNoTracking().Include(r => r.Permissions).ToListAsync()
                : DbContext.Roles.AsNoTracking().Include(r => r.Permissions).Where(predicate).ToList();
            //导出Role只需要rolemodel，没有必要导出userrole---End
            {
                // The enabled permissions are loaded once and reused for every role, instead of
                // once per role.
                List<PermissionModel> permissions = await DbContext.Permissions
                        .AsNoTracking()
                        .Where(p => p.Enabled)
                        .ToListAsync();

                foreach (var role in roles)
                {
                    // For example, a role holding "Reports.View" and "reports.edit", where only
                    // "REPORTS.VIEW" is enabled, keeps only "Reports.View"; each held permission
                    // is checked by a linear scan of the enabled list.
                    role.Permissions = role.Permissions.Where(p1 => permissions.Any(p2 => string.Equals(p1.PermissionName, p2.Name, StringComparison.OrdinalIgnoreCase))).ToList();
                }
            }

            // Select is deferred, so ToBizModel runs for each role only when the caller enumerates
            // the result.
            return roles.Select(r => r.ToBizModel());
        }

        public override async Task<RoleBizModel> FindBizModelAsync(string key)
        {
            // This query is not tracked, like the list queries. The permission list assigned below
            // replaces the loaded collection on a detached entity only.
            var role = await DbContext.Roles.AsNoTracking().Include(r => r.Permissions).FirstOrDefaultAsync(r => r.Id == key);
            // Returns null when no role has the given id, without querying permissions.
            if (role == null)
            {
                return null;
            }

            {
                List<PermissionModel> permissions = await DbContext.Permissions
                        .AsNoTracking()
                        .Where(p => p.Enabled)
                        .ToListAsync();

                role.Permissions = role.Permissions.Where(p1 => permissions.Any(p2 => string.Equals(p1.PermissionName, p2.Name, StringComparison.OrdinalIgnoreCase))).ToList();
            }

            return role.ToBizModel();
        }

        /// <summary>
        /// 根据指定的角色标识获取角色业务实体。
        /// </summary>
        /// <param name="id">角色标识。</param>
        /// <param name="includePermissions">是否包含权限范围。</param>
        /// <returns>角色业务实体。</returns>
        public async Task<RoleBizModel> FindAsync(string id, bool includePermissions = true)
        {
            // With permissions, the call goes through FindBizModelAsync, so the result keeps only
            // enabled permissions.
            if (includePermissions)
            {
                return await FindBizModelAsync(id);
            }

            // This path is tracked and includes no permissions, so the model is built from the
            // role row without the enabled-permission filter.
            var role = await DbContext.Roles.FirstOrDefaultAsync(r => r.Id == id);
            return role?.ToBizModel();
        }

        /// <summary>
        /// 根据指定的角色名称获取角色。
        /// </summary>
        /// <param name="name">角色名称。</param>
        /// <param name="tenantId">租户id</param>
        /// <param name="includePermissions">是否包含权限范围。</param>
        /// <returns>角色对象。</returns>
        public async Task<RoleBizModel> FindByNameAsync(string name, string tenantId = null, bool includePermissions = true)
        {
            // Null, empty and whitespace-only names return null without querying.
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            // Both sides are upper-cased, so " admin " becomes "ADMIN" and matches a stored
            // "Admin"; the TenantId comparison means the default null tenantId selects roles that
            // have no tenant.
            var upperName = name.Trim().ToUpper();
            if (includePermissions)
            {
                var role = await DbContext.Roles
                    .AsNoTracking()
                    .Include(r => r.Permissions)
                    .FirstOrDefaultAsync(r => r.Name.ToUpper() == upperName && r.TenantId == tenantId);
                if (role == null)
                {
                    return null;
                }

                {
                    List<PermissionModel> permissions = await DbContext.Permissions
                        .Where(p => p.Enabled)
                        .ToListAsync();

                    // Same enabled-permission filter as the list methods, applied to the single
                    // role found.
                    role.Permissions = role.Permissions.Where(p1 => permissions.Any(p2 => string.Equals(p1.PermissionName, p2.Name, StringComparison.OrdinalIgnoreCase))).ToList();
                }



                return role.ToBizModel();
            }
            else
            {
                var role = await DbContext.Roles.FirstOrDefaultAsync(r => r.Name.ToUpper() == upperName && r.TenantId == tenantId);
                return role?.ToBizModel();
            }
        }

        /// <summary>
        /// 根据指定的角色名称获取一组角色。
        /// </summary>
        /// <param name="names">角色名称。</param>
        /// <param name="tenantId">租户id</param>
        /// <param name="includePermissions">是否包含权限范围。</param>
        /// <returns>角色对象集合。</returns>
        public async Task<IEnumerable<RoleBizModel>> FindByNamesAsync(IEnumerable<string> names, string tenantId = null, bool includePermissions = true)
        {
            // When the extension reports the input as null or empty, an empty sequence is returned
            // and nothing is queried.
            if (names.IsNullOrEmpty())
            {
                return Enumerable.Empty<RoleBizModel>();
            }

            // Blank entries are dropped and the rest are trimmed and upper-cased, so [" a", "", "B
            // "] becomes ["A", "B"]; the sequence is deferred and feeds the Contains check in each
            // query below.
            var upperNames = names.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim().ToUpper());
            if (includePermissions)
            {
                List<RoleModel> roles = await DbContext.Roles
                    .AsNoTracking()
                    .Include(r => r.Permissions)
                    .Where(r => r.TenantId == tenantId && upperNames.Contains(r.Name.ToUpper()))
                    .ToListAsync();

                List<PermissionModel> permissions = await DbContext.Permissions
                    .AsNoTracking()
                    .Where(p => p.Enabled)
                    .ToListAsync();

                foreach (var role in roles)
                {
                    role.Permissions = role.Permissions.Where(p1 => permissions.Any(p2 => string.Equals(p1.PermissionName, p2.Name, StringComparison.OrdinalIgnoreCase))).ToList();
                }

                return roles.Select(r => r.ToBizModel());
            }
            else
            {
                // The query is returned without being run; it executes, with ToBizModel as its
                // final projection, only when the caller enumerates it.
                return DbContext.Roles
                    .AsNoTracking()
                    .Where(r => r.TenantId == tenantId && upperNames.Contains(r.Name.ToUpper()))
                    .Select(r => r.ToBizModel());
            }

        }

        /// <summary>
        /// 更新角色拥有的权限范围。
        /// </summary>
        /// <param name="id">角色id。</param>
        /// <param name="permissions">权限名称集合。</param>
        /// <returns>任务。</returns>
        public async Task UpdateRolePermissionsAsync(string id, IEnumerable<string> permissions)
        {
            // All permissions are loaded, including disabled ones; the Enabled check is applied
            // inside the filter below.
            var validPermissions = await DbContext.Permissions.AsNoTracking().ToListAsync();
            // The role is loaded tracked; if it is missing or AllowEditPermissions is false, the
            // method ends without changing anything.
            var role = await DbContext.Roles.FindAsync(id);
            if (role != null && role.AllowEditPermissions)
            {
                // A requested name is kept only if it is non-blank and equals an enabled
                // permission, ignoring case; for example, ["Read", " ", "Ghost"] with only "READ"
                // enabled yields ["Read"].
                var permissionResults = from p1 in permissions
                                        where !string.IsNullOrWhiteSpace(p1)
                                        && validPermissions.Any(p2 => p2.Enabled && p1.ToUpper() == p2.Name.ToUpper())
                                        select p1;
                var upperPermissions = permissionResults.Select(p => p.ToUpper());

                // This sequence is deferred, and each kept name runs an existence query against
                // the role's current rows; it is evaluated once by Any and again by AddRangeAsync.
                var added = from p in permissionResults
                            where !DbContext.RolePermissions.Any(rp => rp.RoleId == id && rp.PermissionName.ToUpper() == p.ToUpper())
                            select new RolePermissionModel(id, p);
                // Removes every row of this role whose name is not among the kept names, so an
                // empty or entirely invalid request removes all of the role's permission rows.
                var deleted = from rp in DbContext.RolePermissions
                              where rp.RoleId == id && !upperPermissions.Contains(rp.PermissionName.ToUpper())
                              select rp;

                // SaveChangesAsync runs only when at least one row was added or removed.
                var hasChanges = false;
                if (added.Any())
                {
                    hasChanges = true;
                    await DbContext.RolePermissions.AddRangeAsync(added).ConfigureAwait(false);
                }
                if (deleted.Any())
                {
                    hasChanges = true;
                    DbContext.RolePermissions.RemoveRange(deleted);
                }

                if (hasChanges)
                {
                    await DbContext.SaveChangesAsync().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// 获取所有的角色数据。
        /// </summary>
        /// <returns>包含角色用户关系对象的角色集合异步任务。</returns>
        /// <remarks>
        /// 该方法不检测租户id，会返回所有的可见角色，若需要根据用户租户限制，请使用<see cref="IRoleService.GetAllRolesOfUserAsync(string, string, bool)"/>方法。
        /// </remarks>
        public Task<IEnumerable<RoleBizModel>> GetAllRolesWithMembersAsync()
        {
            // The Task.Run delegate only builds the query and returns it, so the database is read
            // when the caller enumerates the result.
            return Task.Run<IEnumerable<RoleBizModel>>(() =>
            {
                // DefaultIfEmpty makes this a left join, so a role without members still yields
                // one row, with a null UserId.
                var roles = from r in DbContext.Roles
                            from ur in (DbContext.UserRoles.Where(o => r.Id == o.RoleId)).DefaultIfEmpty()
                            select new { Role = r, UserId = ur.UserId };
                // Grouping by role collects its user ids, and the null from an unmatched role is
                // filtered out; a role without members therefore gets an empty member list.
                return from r in roles
                       group r.UserId by r.Role into g
                       select g.Key.ToBizModel(g.Where(s => !string.IsNullOrEmpty(s)));
            });
        }

        /// <summary>
        /// Same result as GetAllBizModelsAsync with no predicate: all roles, each holding only
        /// enabled permissions.
        /// </summary>
        public async Task<IEnumerable<RoleBizModel>> GetAllRolesWithPermissionsAsync()
        {
            return await GetAllBizModelsAsync();
        }

        /// <summary>
        /// 获取所有的角色数据，包含角色成员及角色拥有的权限范围。
        /// </summary>
        /// <returns>所有角色的集合异步任务。</returns>
        public async Task<IEnumerable<RoleBizModel>> GetAllRolesWithMembersAndPermissionsAsync(Func<RoleModel, bool> predicate = null)
        {
            // As in GetAllBizModelsAsync, a predicate makes the load synchronous and filters in
            // memory after UserRoles and Permissions are included.
            List<RoleModel> roles = predicate == null
                ? await DbContext.Roles
                    .AsNoTracking()
                    .Include(r => r.UserRoles)
                    .Include(r => r.Permissions)
                    .ToListAsync()
                : DbContext.Roles
                    .AsNoTracking()
                    .Include(r => r.UserRoles)
                    .Include(r => r.Permissions)
                    .Where(predicate)
                    .ToList();


            {
                List<PermissionModel> permissions = await DbContext.Permissions
                        .AsNoTracking()
                        .Where(p => p.Enabled)
                        .ToListAsync();

                foreach (var role in roles)
                {
                    role.Permissions = role.Permissions.Where(p1 => permissions.Any(p2 => string.Equals(p1.PermissionName, p2.Name, StringComparison.OrdinalIgnoreCase))).ToList();
                }
            }

            return roles.Select(r => r.ToBizModel());
        }

        /// <summary>
        /// 获取所有的角色数据，但是不包含角色成员及角色拥有的权限范围。
        /// </summary>
        /// <returns>所有角色的集合异步任务。</returns>
        public Task<IEnumerable<RoleBizModel>> GetAllRolesWithoutMembersAndPermissionsAsync()
        {
            // Returns the unexecuted query, which runs when the caller enumerates it.
            return Task.Run(() => DbContext.Roles.AsNoTracking().Select(r => r.ToBizModel()).AsEnumerable());
        }

        /// <summary>
        /// 获取所有的非租户授权角色数据。
        /// </summary>
        /// <returns>包含角色用户关系对象的角色集合异步任务。</returns>
        /// <remarks>
        /// 该方法不检测租户id，会返回所有的可见角色，若需要根据用户租户限制，请使用<see cref="IRoleService.GetAllRolesOfUserAsync(string, string, bool)"/>方法。
        /// </remarks>
        public Task<IEnumerable<RoleBizModel>> GetAllNonTenantRolesWithMembersAsync()
        {
            return Task.Run<IEnumerable<RoleBizModel>>(() =>
            {
                // Same left join and grouping as GetAllRolesWithMembersAsync, limited to roles
                // whose TenantId is null.
                var roles = from r in DbContext.Roles
                            from ur in (DbContext.UserRoles.Where(o => r.Id == o.RoleId)).DefaultIfEmpty()
                            where r.TenantId == null
                            select new { Role = r, UserId = ur.UserId };
                return from r in roles
                       group r.UserId by r.Role into g
                       select g.Key.ToBizModel(g.Where(s => !string.IsNullOrEmpty(s)));
            });
        }

        /// <summary>
        /// 获取所有的非租户授权角色数据，包含角色拥有的权限范围。
        /// </summary>
        /// <returns>所有角色的集合异步任务。</returns>
        public async Task<IEnumerable<RoleBizModel>> GetAllNonTenantRolesWithPermissionsAsync()
        {
            // The tenant filter is a Func, so all roles are loaded and then filtered in memory.
            return await GetAllBizModelsAsync(r => r.TenantId == null);
        }

        /// <summary>
        /// 获取所有的非租户授权角色数据，包含角色成员及角色拥有的权限范围。
        /// </summary>
        /// <returns>所有角色的集合异步任务。</returns>
        public async Task<IEnumerable<RoleBizModel>> GetAllNonTenantRolesWithMembersAndPermissionsAsync()
        {
            // Same in-memory filtering, on the path that also includes members.
            return await GetAllRolesWithMembersAndPermissionsAsync(r => r.TenantId == null);
        }

        /// <summary>
        /// 获取所有的非租户授权角色数据，但是不包含角色成员及角色拥有的权限范围。
        /// </summary>
        /// <returns>所有授权角色的集合异步任务。</returns>
        public async Task<IEnumerable<RoleBizModel>> GetAllNonTenantRolesWithoutMembersAndPermissionsAsync()
        {
            // Unlike the variant without tenant filtering, this one is filtered in the query and
            // materialized here with ToListAsync.
            return await DbContext.Roles.AsNoTracking().Where(r => r.TenantId == null).Select(r => r.ToBizModel()).ToListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// 获取指定用户所激活的非租户授权角色数据。
        /// </summary>
        /// <param name="userId">用户id。</param>
        /// <returns>所有角色的集合异步任务。</returns>
        public async Task<IEnumerable<RoleBizModel>> GetAllNonTenantRolesOfUserAsync(string userId)
        {
            // A blank user id returns an empty sequence, and the constant role below is not added.
            if (string.IsNullOrWhiteSpace(userId))
            {
                return Enumerable.Empty<RoleBizModel>();
            }

            // The inner join keeps only links to roles that exist and have no tenant.
            var models = await DbContext.UserRoles.AsNoTracking().Where(ur => ur.UserId == userId)
                    .Join(DbContext.Roles.AsNoTracking().Where(r => r.TenantId == null), ur => ur.RoleId, r => r.Id, (ur, r) => r)
                    .Select(r => r.ToBizModel())
                    .ToListAsync().ConfigureAwait(false);
            // Added after the query, so every non-blank user id gets this role in its result, even
            // a user with no role links.
            models.Add(RoleStorageConsts.RoleEveryone.ToBizModel());
            return models;
        }

        /// <summary>
        /// 将指定的角色集合保存到存储中。
        /// </summary>
        /// <param name="models">角色集合。</param>
        /// <returns>已导入的角色集合异步任务。</returns>
        /// <remarks>
        /// <para>仅当存储中不存在非内置角色时才会执行导入。内置角色、未设置名称的角色、与现有角色名称或主键相同的角色、创建者标识无效的角色，以及权限范围中包含不存在或未启用权限的角色都会被忽略。
        /// </para>
        /// <para>该方法本身不会验证当前用户的身份，也不会校验调用者的操作权限。故需要在调用该方法之前进行用户身份及权限的校验。
        /// </para>
        /// <para>有效的角色及其权限范围会直接保存到存储中。</para>
        /// </remarks>
        public async Task<IEnumerable<RoleBizModel>> ImportRolesAsync(IEnumerable<RoleBizModel> models)
        {
            // Import runs only when every stored role is builtin or there are no roles; otherwise
            // the method returns an empty sequence.
            if (!DbContext.Roles.Any(r => !r.IsBuiltin))
            {
                // Existing roles, enabled permission names and user ids are loaded into memory for
                // the checks below.
                var roles = DbContext.Roles.ToList();
                var permissionNames = DbContext.Permissions.Where(p => p.Enabled).Select(p => p.Name).ToList();
                var userIds = DbContext.Users.Select(u => u.Id).ToList();

                // A model is skipped if it has the same id or case-insensitive name as a stored
                // role, or a CreatorId matching no user; a model listing ["Read", "Gone"] where
                // "Gone" is not enabled is skipped as a whole, while a null Permissions list
                // passes.
                var validModels = models.Where(m => !m.IsBuiltin && m.Name != null &&
                    !roles.Any(r => r.Id == m.Id || string.Equals(r.Name, m.Name, StringComparison.OrdinalIgnoreCase)) &&
                    userIds.Any(id => id == m.CreatorId) &&
                    (m.Permissions == null || !m.Permissions.Any(p => !permissionNames.Any(pn => string.Equals(pn, p, StringComparison.OrdinalIgnoreCase)))));

                if (validModels.Any())
                {
                    // Only id, name, creator, creation time and the two flags are copied onto the
                    // new entity.
                    var newRoles = validModels.Select(m => new RoleModel(m.Id, m.Name, null)
                    {
                        CreatorId = m.CreatorId,
                        CreateTime = m.CreateTime,
                        IsBuiltin = m.IsBuiltin,
                        AllowEditPermissions = m.AllowEditPermissions
                    });
                    await DbContext.Roles.AddRangeAsync(newRoles);

                    // Role permission rows keep the names exactly as each model supplies them, so
                    // their casing may differ from the stored permission names.
                    var newPermissions = validModels.Where(m => m.Permissions != null).SelectMany(m => m.Permissions.Select(p => new RolePermissionModel(m.Id, p)));
                    await DbContext.RolePermissions.AddRangeAsync(newPermissions);

                    // Roles and their permission rows are written in one save.
                    await DbContext.SaveChangesAsync();

                    // The returned sequence is the deferred filter, so each enumeration reruns it
                    // against the lists captured above.
                    return validModels;
                }
            }

            return Enumerable.Empty<RoleBizModel>();
        }

        /// <summary>
        /// 获取指定的角色拥有的权限范围。
        /// </summary>
        /// <param name="id">角色id。</param>
        /// <returns>所有权限范围的集合异步任务。</returns>
        public async Task<IEnumerable<PermissionModel>> GetRolePermissionsAsync(string id)
        {
            // Joins on upper-cased names, so a role row "read" matches an enabled permission
            // "Read"; the result holds the PermissionModel entries, not the link rows.
            var permissions = await DbContext.RolePermissions.AsNoTracking().Where(rp => rp.RoleId == id)
                    .Join(DbContext.Permissions.Where(p => p.Enabled), rp => rp.PermissionName.ToUpper(), p => p.Name.ToUpper(), (rp, p) => p)
                    .ToListAsync().ConfigureAwait(false);
            return permissions;
        }
    }
}
