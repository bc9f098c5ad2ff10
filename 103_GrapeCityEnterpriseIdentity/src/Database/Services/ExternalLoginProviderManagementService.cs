/*
 * Mirrors one external login provider's users, organizations, roles and their memberships into the
 * identity database, and serves them back for external messaging. SyncProviderDataAsync is the
 * entry point: inside a single transaction it runs private diff passes, users first, then
 * organizations, their members and admins, then roles and role members. Each pass loads the
 * current rows, builds the wanted rows from the feed, and then removes, adds or updates by id.
 * Every provider's tenants hang under one top tenant whose id comes from
 * BuildExternalOrganizationId with an empty organization id. That top tenant's Path prefix scopes
 * both the organization sync and the organization query.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using GrapeCity.Enterprise.Identity.Utility;
using PermissionConsts=GrapeCity.Enterprise.Identity.Database.Initializer.PermissionStorageConsts;
using RoleConsts=GrapeCity.Enterprise.Identity.Database.Initializer.RoleStorageConsts;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public class ExternalLoginProviderManagementService : ModelManagementServiceBase<string, ExternalLoginProviderModel, ExternalLoginProviderModel>, IExternalLoginProviderManagementService
    {
        /// <summary>
        /// Used only when users are removed, to drop their tokens within the same unsaved change
        /// set.
        /// </summary>
        private ITokenModelService _tokenModelService { get; }

        public ExternalLoginProviderManagementService(ISDbContext dbContext, ITokenModelService tokenModelService) : base(dbContext)
        {
            _tokenModelService = tokenModelService;
        }

        /// <summary>
        /// Throws rather than returning the default when the provider row is missing; the default
        /// applies only to a missing or unreadable setting inside an existing provider's Settings.
        /// </summary>
        public async Task<bool> Boolean(string provider, string settingType, bool defaultValue = false)
        {          
            var providerModel = await FindAsync(provider);

            if (providerModel == null)
            {
                throw new InvalidOperationException($"External login provider '{provider}' does not exist.");
            }
            var settings = new ConfigurationCollection(providerModel.Settings);

            return settings.Boolean(settingType, defaultValue);
        }

        /// <summary>
        /// Same lookup and failure rule as Boolean, read through ConfigurationCollection.Number.
        /// </summary>
        public async Task<long> Number(string provider, string settingType, long defaultValue = 0)
        { 
            var providerModel = await FindAsync(provider);

            if (providerModel == null)
            {
                throw new InvalidOperationException($"External login provider '{provider}' does not exist.");
            }
            var settings = new ConfigurationCollection(providerModel.Settings);

            return settings.Number(settingType, defaultValue);
        }

        /// <summary>
        /// Same lookup and failure rule as Boolean; the default here is null unless the caller
        /// gives one.
        /// </summary>
        public async Task<string> Text(string provider, string settingType, string defaultValue = default)
        {
            var providerModel = await FindAsync(provider);

            if (providerModel == null)
            {
                throw new InvalidOperationException($"External login provider '{provider}' does not exist.");
            }
            var settings = new ConfigurationCollection(providerModel.Settings);

            return settings.Text(settingType, defaultValue);
        }

        /// <summary>
        /// Full replace by id: any stored user of this provider that is absent from the feed is
        /// deleted, so an empty feed deletes them all. Users are matched to the provider by
        /// comparing ProviderId upper-cased, so the case of the name does not matter.
        /// </summary>
        private async Task SyncProviderUsersAsync(string name, IEnumerable<IExternalUser> users)
        {
            var existUsers = DbContext.Users.Where(u => u.ProviderId.ToUpper() == name.ToUpper()).ToList();
            // The ids are built with BuildExternalUserId, so they are comparable with the stored
            // Id values.
            var actualUsers = users.Select(u => new UserModel(u.BuildExternalUserId(), u.ExternalUserName, name)
            {
                Email = u.ExternalUserEmail,
                Mobile = u.ExternalUserMobile,
            }).ToList();

            // 移除已经不存在的外部用户
            var removed = existUsers.Where(u1 => !actualUsers.Any(u2 => u1.Id == u2.Id));
            if (removed.Any())
            {
                DbContext.Users.RemoveRange(removed);
                // Tokens are keyed by username and provider, so the pair is taken from the stored
                // rows before their deletion is saved.
                var tokenModelTypes = removed.Select(u => (u.Username, u.ProviderId)).ToList();
                await _tokenModelService.RemoveTokenWithoutSaveAsync(tokenModelTypes, DbContext);
            }

            // 添加新出现的外部用户
            var added = actualUsers.Where(u1 => !existUsers.Any(u2 => u1.Id == u2.Id));
            if (added.Any())
            {
                await DbContext.Users.AddRangeAsync(added);
            }

            // 更新没有变化的外部用户
            var updated = actualUsers.Except(added);
            if (updated.Any())
            {
                var list = new List<UserModel>();
                foreach (var item in updated)
                {
                    var user = existUsers.First(u => u.Id == item.Id);
                    user.Username = item.Username;
                    user.Email = item.Email;
                    user.Mobile = item.Mobile;
                    list.Add(user);
                }

                DbContext.Users.UpdateRange(list);
            }

            // Saves deletions, token removals, inserts and updates together; the outer transaction
            // still decides the commit.
            await DbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Depends on the top tenant created by SyncProviderOrgsAsync; without it the pass does
        /// nothing. Only roles directly under the top tenant are synced.
        /// </summary>
        private async Task SyncProviderRolesAsync(string name, IEnumerable<IExternalRole> roles)
        {
            var tenantId = ExternalLoginProviderHelper.BuildExternalOrganizationId(string.Empty, name);
            var tenant = await DbContext.Tenants.FindAsync(tenantId);
            if (tenant == null) { return; }

            // The built-in admin and everyone roles are filtered out by name, so the diff can
            // never delete them.
            var existRoles = DbContext.Roles.Where(r => r.TenantId == tenantId && r.Name != RoleConsts.RoleOrgAdminName && r.Name != RoleConsts.RoleOrgEveryoneName).ToList();
            var actualRoles = roles.Select(r => new RoleModel(r.Id.BuildExternalRoleId(name), r.Name.ReviseExternalRoleName(), tenantId)).ToList();
            // Roles whose revised name is blank are dropped here. SyncProviderRoleUsersAsync
            // applies the same filter, so no links are made to roles that were never stored.
            actualRoles = actualRoles.Where(r => !string.IsNullOrWhiteSpace(r.Name)).ToList();

            // 移除已经不存在的外部组
            var removed = existRoles.Where(r1 => !actualRoles.Any(r2 => r1.Id == r2.Id));
            if (removed.Any())
            {
                DbContext.Roles.RemoveRange(removed);
            }

            // 添加新出现的外部组
            var added = actualRoles.Where(r1 => !existRoles.Any(r2 => r1.Id == r2.Id));
            if (added.Any())
            {
                await DbContext.Roles.AddRangeAsync(added);
            }

            // 更新没有变化的外部组
            var updated = actualRoles.Except(added);
            if (updated.Any())
            {
                var list = new List<RoleModel>();
                foreach (var item in updated)
                {
                    var role = existRoles.First(r => r.Id == item.Id);
                    role.Name = item.Name;
                    list.Add(role);
                }

                DbContext.Roles.UpdateRange(list);
            }

            await DbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Links are compared as (RoleId, UserId) pairs. A pair is the whole record, so there is no
        /// update step, only removes and adds.
        /// </summary>
        private async Task SyncProviderRoleUsersAsync(string name, IEnumerable<IExternalRole> roles)
        {
            var tenantId = ExternalLoginProviderHelper.BuildExternalOrganizationId(string.Empty, name);
            // The join keeps only the UserRoles rows that belong to non-built-in roles of this
            // provider's top tenant. Admin and everyone memberships are never touched here.
            var existRoleUsers = DbContext.Roles
                                          .Where(r => r.TenantId == tenantId && r.Name != RoleConsts.RoleOrgAdminName && r.Name != RoleConsts.RoleOrgEveryoneName)
                                          .Join(DbContext.UserRoles, r => r.Id, ur => ur.RoleId, (r, ur) => ur)
                                          .ToList();
            var actualRoleUsers = roles.Where(r => !string.IsNullOrWhiteSpace(r.Name.ReviseExternalRoleName()))
                                       .SelectMany(r => r.Users.Select(u => new UserRoleModel(u.BuildExternalUserId(name), r.Id.BuildExternalRoleId(name)))).ToList();

            // 移除已经不存在的外部组用户关系
            var removed = existRoleUsers.Where(i1 => !actualRoleUsers.Any(i2 => i1.RoleId == i2.RoleId && i1.UserId == i2.UserId));
            if (removed.Any())
            {
                DbContext.UserRoles.RemoveRange(removed);
            }

            // 添加新出现的外部组用户关系
            var added = actualRoleUsers.Where(i1 => !existRoleUsers.Any(i2 => i1.RoleId == i2.RoleId && i1.UserId == i2.UserId));
            if (added.Any())
            {
                await DbContext.UserRoles.AddRangeAsync(added);
            }

            await DbContext.SaveChangesAsync();
        }

        /// <summary>
        /// At depth 0, tenants whose ParentTenantId is not an id in the batch are attached under
        /// parent. Each level then recurses into children by ParentTenantId. Example: top Path
        /// "/P"; A has an unknown parent and gets "/P/A"; its child B gets "/P/A/B". The depth is
        /// increased before recursing, so only the first call takes the top-level branch.
        /// </summary>
        private void InitTenantPaths(TenantModel parent, IEnumerable<TenantModel> tenants, int depth = 0)
        {
            if (depth++ == 0)
            {
                var tenantIds = tenants.Select(t => t.Id).ToList();
                var topTenants = tenants.Where(t => !tenantIds.Contains(t.ParentTenantId));

                foreach (var tenant in topTenants)
                {
                    tenant.ParentTenantId = parent.Id;
                    tenant.Path = $"{parent.Path}/{tenant.Name}";
                    InitTenantPaths(tenant, tenants, depth);
                }
            }
            else
            {
                var children = tenants.Where(t => t.ParentTenantId == parent.Id);
                foreach (var child in children)
                {
                    child.Path = $"{parent.Path}/{child.Name}";
                    InitTenantPaths(child, tenants, depth);
                }
            }
        }

        /// <summary>
        /// Renumbers the children of tenantId to 1..n, recursing through every descendant. A
        /// sortOrder of 0 keeps the ascending order of the current Order values; any other value
        /// reverses it. Example: orders 5, 2, 9 with sortOrder 0 become 2, 1, 3. The entities are
        /// tracked, so the caller's SaveChangesAsync persists them.
        /// </summary>
        private async Task AdjustSubTenantsOrdersAsync(string tenantId, int sortOrder)
        {
            var subTenants = sortOrder == 0
                ? await DbContext.Tenants.Where(t => t.ParentTenantId == tenantId).OrderBy(t => t.Order).ToListAsync()
                : await DbContext.Tenants.Where(t => t.ParentTenantId == tenantId).OrderByDescending(t => t.Order).ToListAsync();


            int idx = 1;
            foreach (var subTenant in subTenants)
            {
                subTenant.Order = idx++;
                await AdjustSubTenantsOrdersAsync(subTenant.Id, sortOrder);
            }
        }

        /// <summary>
        /// Diffs the provider's tenant tree under the top tenant. It creates built-in roles for new
        /// tenants, then saves and renumbers sibling orders.
        /// </summary>
        private async Task SyncProviderOrgsAsync(string name, IEnumerable<IExternalOrganization> orgs)
        {
            var topTenantId = ExternalLoginProviderHelper.BuildExternalOrganizationId(string.Empty, name);
            var topTenant = await DbContext.Tenants.FindAsync(topTenantId);
            var roleList = new List<RoleModel>();
            var permissionList = new List<RolePermissionModel>();

            // On the first sync the top tenant is created. Its order follows the existing root
            // tenants: with 3 roots it gets 4.
            if (topTenant == null)
            {
                var topMapping = name.GetExternalProviderMappingName();
                topTenant = new TenantModel(topTenantId, null, topMapping, null)
                {
                    Path = $"/{topMapping}",
                    Order = DbContext.Tenants.Count(t => t.ParentTenantId == null) + 1,
                };
                await DbContext.Tenants.AddAsync(topTenant);
                var roleAdmin = new RoleModel(RoleConsts.RoleOrgAdminName, topTenantId) { IsBuiltin = true};
                var roleEveryone= new RoleModel(topTenantId, RoleConsts.RoleOrgEveryoneName, topTenantId) { IsBuiltin = true };
                roleList.Add(roleAdmin);
                roleList.Add(roleEveryone);

                // The new top tenant's admin role gets one permission row for every permission in
                // the database.
                var adminPermissions = await DbContext.Permissions.AsNoTracking()
                                                      .Select(p => new RolePermissionModel(roleAdmin.Id, p.Name))
                                                      .ToListAsync();
                permissionList.AddRange(adminPermissions);
            }

            // 初始化组织的父结构
            string buildParentId(IExternalOrganization org) => string.IsNullOrEmpty(org.ParentId) ? topTenant.Id : org.ParentId.BuildExternalOrganizationId(name);

            // 初始化外部组织
            var actualTenants = orgs.Select(o => new TenantModel(o.Id.BuildExternalOrganizationId(name), buildParentId(o), o.Name.ReviseExternalOrganizationName(), null)
            {
                Order = o.Order
            }).ToList();
            // Blank-named organizations are dropped before paths are built, so their children are
            // placed directly under the top tenant by InitTenantPaths.
            actualTenants = actualTenants.Where(t => !string.IsNullOrWhiteSpace(t.Name)).ToList();

            // 初始化组账的 Path 属性
            InitTenantPaths(topTenant, actualTenants);

            // The trailing slash keeps prefix "/P" from matching a sibling provider's "/PX/..."
            // tenants, and it excludes the top tenant itself.
            var existTenants = await DbContext.Tenants.Where(t => t.Path.StartsWith($"{topTenant.Path}/")).ToListAsync();

            // 移除已经不存在的外部组织
            var removed = existTenants.Where(o1 => !actualTenants.Any(o2 => o1.Id == o2.Id));
            if (removed.Any())
            {
                DbContext.Tenants.RemoveRange(removed);
            }

            // 添加新出现的外部组织
            var added = actualTenants.Where(o1 => !existTenants.Any(o2 => o1.Id == o2.Id));
            if (added.Any())
            {
                await DbContext.Tenants.AddRangeAsync(added);
                // Each new tenant gets a built-in admin role and a built-in everyone role. Admins
                // receive every permission as a cross product, e.g. 10 permissions times 3 new
                // tenants gives 30 rows.
                var orgAdmins = added.Select(i => new RoleModel(RoleConsts.RoleOrgAdminName, i.Id) { IsBuiltin = true }).ToList();
                var orgEveryones = added.Select(i => new RoleModel(i.Id, RoleConsts.RoleOrgEveryoneName, i.Id) { IsBuiltin = true }).ToList();
                roleList.AddRange(orgAdmins);
                roleList.AddRange(orgEveryones);
                var adminPermissions = await DbContext.Permissions.AsNoTracking().ToListAsync();
                var rolePermissions = adminPermissions.SelectMany(p => orgAdmins.Select(r => new RolePermissionModel(r.Id, p.Name)));
                permissionList.AddRange(rolePermissions);
            }

            // 更新没有变化的外部组织
            var updated = actualTenants.Except(added);
            if (updated.Any())
            {
                var list = new List<TenantModel>();
                var existisRolesAll = new List<RoleModel>();
                foreach (var modifiedTenant in updated)
                {
                    var tenant = existTenants.First(t => t.Id == modifiedTenant.Id);
                    tenant.Name = modifiedTenant.Name;
                    tenant.Path = modifiedTenant.Path;
                    tenant.ParentTenantId = modifiedTenant.ParentTenantId;
                    tenant.Order = modifiedTenant.Order;
                    list.Add(tenant);

                    var existisRoles = DbContext.Roles.Where(r => r.TenantId == modifiedTenant.Id &&
                                                     r.Name != RoleConsts.RoleOrgAdminName &&
                                                     r.Name != RoleConsts.RoleOrgEveryoneName)
                                .ToList();

                    existisRolesAll.AddRange(existisRoles);
                }

                DbContext.Tenants.UpdateRange(list);

                if (existisRolesAll.Any())
                {
                    DbContext.Roles.RemoveRange(existisRolesAll);
                }
            }

            if (roleList.Any())
            {
                await DbContext.Roles.AddRangeAsync(roleList);
            }

            if (permissionList.Any())
            {
                await DbContext.RolePermissions.AddRangeAsync(permissionList);
            }

            // The first save matters: AdjustSubTenantsOrdersAsync queries the database, so new and
            // re-parented tenants must be stored before it can see them. The second save stores
            // the renumbered orders.
            await DbContext.SaveChangesAsync();
            await AdjustSubTenantsOrdersAsync(topTenantId, name.GetExternalProviderSortOrder());
            await DbContext.SaveChangesAsync();
        }

        /// <summary>
        /// An empty orgId targets the top tenant. It returns without change when the tenant does
        /// not exist, and it leaves saving to the caller.
        /// </summary>
        private async Task SyncProviderOrgUsersAsync(string providerName, string orgId, IEnumerable<string> users)
        {
            var tenantId = ExternalLoginProviderHelper.BuildExternalOrganizationId(orgId, providerName);
            var tenant = await DbContext.Tenants.FindAsync(tenantId);
            if (tenant == null) { return; }

            // For the top tenant the list already holds stored user ids, so they are not rebuilt.
            // Organization members are raw external ids and need BuildExternalUserId.
            var actualUsers = string.IsNullOrEmpty(orgId) ? users : users.Select(u => u.BuildExternalUserId(providerName));
            var existUsers = DbContext.UserTenants.Where(ut => ut.TenantId == tenantId).ToList();
            var actualOrgUsers = actualUsers.Select(id => new UserTenantModel(id, tenantId));
            // Since the tenant is fixed, membership is compared by user id alone.
            var removed = existUsers.Where(u1 => !actualOrgUsers.Any(u2 => u1.UserId == u2.UserId));
            if (removed.Any())
            {
                DbContext.UserTenants.RemoveRange(removed);
            }

            var added = actualOrgUsers.Where(u1 => !existUsers.Any(u2 => u1.UserId == u2.UserId));
            if (added.Any())
            {
                await DbContext.UserTenants.AddRangeAsync(added);
            }
        }

        /// <summary>
        /// Every stored user of the provider becomes a member of the top tenant. Then each
        /// organization's member list is applied to its own tenant, and all changes are saved once.
        /// </summary>
        private async Task SyncProviderOrgUsersAsync(string name, IEnumerable<IExternalOrganization> orgs)
        {
            var allUsers = DbContext.Users.Where(u => u.ProviderId.ToUpper() == name.ToUpper()).Select(u => u.Id).ToList();
            await SyncProviderOrgUsersAsync(name, string.Empty, allUsers);

            foreach (var org in orgs)
            {
                await SyncProviderOrgUsersAsync(name, org.Id, org.Users);
            }

            await DbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Syncs only membership of the tenant's admin role. First throws if the tenant has no role
        /// matching the admin name.
        /// </summary>
        private async Task SyncProviderOrgAdminsAsync(string providerName, string orgId, IEnumerable<string> admins)
        {
            var tenantId = ExternalLoginProviderHelper.BuildExternalOrganizationId(orgId, providerName);
            var tenant = await DbContext.Tenants.FindAsync(tenantId);
            if (tenant == null) { return; }

            var adminRole = DbContext.Roles.First(r => r.TenantId == tenantId && r.Name.ToLower() == RoleConsts.RoleOrgAdminName);
            var existRecords = await DbContext.UserRoles.Where(ur => ur.RoleId == adminRole.Id).ToListAsync();
            var actualRecords = admins.Select(a => new UserRoleModel(a.BuildExternalUserId(providerName), adminRole.Id));

            var removed = existRecords.Where(r1 => !actualRecords.Any(r2 => r1.UserId == r2.UserId));
            if (removed.Any())
            {
                DbContext.UserRoles.RemoveRange(removed);
            }

            var added = actualRecords.Where(r1 => !existRecords.Any(r2 => r1.UserId == r2.UserId));
            if (added.Any())
            {
                await DbContext.UserRoles.AddRangeAsync(added);
            }
        }

        /// <summary>
        /// Managers of the organization whose id equals DefaultRootOrgId also become admins of the
        /// top tenant. If there are none, the top tenant's admins are left as they are, not
        /// cleared. Each organization, the root one included, then syncs its own managers.
        /// </summary>
        private async Task SyncProviderOrgAdminsAsync(string name, IEnumerable<IExternalOrganization> orgs)
        {
            var allAdmins = orgs.Where(o => o.Id == ExternalLoginProviderHelper.DefaultRootOrgId).SelectMany(o => o.Managers);
            if (allAdmins.Any())
            {
                await SyncProviderOrgAdminsAsync(name, string.Empty, allAdmins);
            }

            foreach (var org in orgs)
            {
                await SyncProviderOrgAdminsAsync(name, org.Id, org.Managers);
            }

            await DbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Nothing happens for an unknown provider. A null collection counts as empty, so it
        /// removes that provider's existing data of that kind.
        /// </summary>
        public async Task SyncProviderDataAsync(string name, IEnumerable<IExternalUser> users, IEnumerable<IExternalRole> roles, IEnumerable<IExternalOrganization> orgs)
        {
            var provider = await FindAsync(name);
            if (provider == null) { return; }

            // Disposing the transaction without reaching Commit rolls back all passes together,
            // even though each pass calls SaveChangesAsync.
            using (IDbContextTransaction trans = (await DbContext.Database.BeginTransactionAsync()))
            {
                // Order is required. Org users read the Users table, so users go first. Tenants
                // must exist before org members and admins are synced. The role pass returns early
                // without the top tenant, so orgs come before roles.
                await SyncProviderUsersAsync(name, users ?? Enumerable.Empty<IExternalUser>());
                await SyncProviderOrgsAsync(name, orgs ?? Enumerable.Empty<IExternalOrganization>());
                await SyncProviderOrgUsersAsync(name, orgs ?? Enumerable.Empty<IExternalOrganization>());
                await SyncProviderOrgAdminsAsync(name, orgs ?? Enumerable.Empty<IExternalOrganization>());
                await SyncProviderRolesAsync(name, roles ?? Enumerable.Empty<IExternalRole>());
                await SyncProviderRoleUsersAsync(name, roles ?? Enumerable.Empty<IExternalRole>());
                trans.Commit();
            }
        }

        /// <summary>
        /// Matches ProviderId case-insensitively against the trimmed name. The query is deferred by
        /// AsEnumerable, so it runs when the caller enumerates the result, not inside Task.Run.
        /// </summary>
        public Task<IEnumerable<ExternalMessageUser>> GetExternalMessageProviderUsersAsync(string providerName)
        {
            var lowerProviderName = providerName.Trim().ToLower();
            return Task.Run(() =>
            {
                IQueryable<UserModel> sqlCmd = DbContext.Users.AsNoTracking()
                                                              .Where(u => null != u.ProviderId && u.ProviderId.ToLower() == lowerProviderName);
                return sqlCmd.Select(u => new ExternalMessageUser {
                    Id = u.Id,
                    Name = u.Username,
                    Email = u.Email,
                    Mobile = u.Mobile,
                    Avatar = u.Avatar
                }).AsEnumerable();
            });
        }

        /// <summary>
        /// Returns only the non-built-in roles under the provider's top tenant. Like the users
        /// query, it runs when enumerated.
        /// </summary>
        public Task<IEnumerable<ExternalMessageRole>> GetExternalMessageProviderRolesAsync(string providerName)
        {
            var tenantId = ExternalLoginProviderHelper.BuildExternalOrganizationId(string.Empty, providerName);
            return Task.Run(() =>
            {
                IQueryable<RoleModel> sqlCmd = DbContext.Roles.Where(r => r.TenantId == tenantId &&
                                                     r.Name != RoleConsts.RoleOrgAdminName &&
                                                     r.Name != RoleConsts.RoleOrgEveryoneName);
                return sqlCmd.Select(r => new ExternalMessageRole
                {
                    Id = r.Id,
                    Name = r.Name
                }).AsEnumerable();
            });
        }

        /// <summary>
        /// An unknown provider or a missing top tenant gives an empty result. Otherwise it returns
        /// a deferred query over every descendant tenant, matched by the top tenant's Path prefix
        /// with a slash.
        /// </summary>
        public async Task<IEnumerable<ExternalMessageOrganization>> GetExternalMessageProviderOrganizationsAsync(string providerName)
        {
            var topTenantId = ExternalLoginProviderHelper.BuildExternalOrganizationId(string.Empty, providerName);
            var topTenant = await DbContext.Tenants.FindAsync(topTenantId);
            if (null != topTenant)
            {
                string path = topTenant.Path + "/";
                return DbContext.Tenants.Where(t => t.Path.StartsWith(path)).Select(
                    t => new ExternalMessageOrganization
                    {
                        Id = t.Id,
                        Name = t.Name,
                        Path = t.Path,
                        ParentId = t.ParentTenantId,
                        Order = t.Order
                    });
            }

            return Enumerable.Empty<ExternalMessageOrganization>();
        }
    }
}
