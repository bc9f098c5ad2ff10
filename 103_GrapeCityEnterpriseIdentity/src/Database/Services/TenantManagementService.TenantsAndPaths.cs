/*
 * Keeps tenants in a tree where each tenant's Path is its parent's path plus "/" and its name.
 * Creating a tenant adds property values and restrictions, three built-in roles and their
 * permissions, and the writing methods persist their tracked changes with one SaveChangesAsync at
 * the end. Ancestors are found by cutting a path back at each "/" and matching tenants whose Path
 * equals one of the prefixes. Descendants are found by path prefix. Update, delete and move do
 * nothing for the global tenant, and moving shifts sibling Order values to make room.
 */
using System.Diagnostics.CodeAnalysis;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Exceptions;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Utility;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    /// <summary>
    /// 组织管理服务
    /// </summary>
    public partial class TenantManagementService : ModelManagementServiceBase<string, TenantModel, TenantBizModel>,
        ITenantManagementService
    {
        /// <inheritdoc />
        public async Task<TenantModel> AddAsync(TenantCreateModel model)
        {
            // A global parent is stored as a null ParentTenantId. Any other parent id is trimmed
            // before it is used for the path lookup and the sibling count.
            var parentTenantId = model.ParentTenantId.IsGlobalTenant() ? null : model.ParentTenantId.Trim();
            var tenant = new TenantModel(parentTenantId, model.Name, model.Description);
            // If the parent's path is "/A" and the name is "B", the new path is "/A/B".
            tenant.Path = (await GetTenantPathAsync(parentTenantId)) + "/" + tenant.Name;
            //新租户默认都排在最后
            tenant.Order = GetSubTenantsCount(parentTenantId);

            // Adding only tracks the tenant. If the exception below is thrown, this method returns
            // before the single save at the end.
            await DbContext.Tenants.AddAsync(tenant);

            //创建属性值
            if (!model.Props.IsNullOrEmpty())
            {
                //矫正传递的模型数据
                var tenantPropValueModels = CorrectTenantPropValueModels(tenant, model.Props, out var invalidTenantPropValueModels);

                //有效性检查
                if (invalidTenantPropValueModels.Any())
                {
                    // One invalid property entry rejects the whole creation.
                    throw new InvalidTenantPropValueModelsException(invalidTenantPropValueModels);
                }

                //保存值
                if (tenantPropValueModels.Any())
                {
                    // Each value becomes its own row, so a property with values "x" and "y" gives
                    // two rows. A property whose Values is null gets no value rows but still gets
                    // a restriction row below.
                    var tenantPropValues = tenantPropValueModels
                        .Where(m => m.Values != null)
                        .SelectMany(m => m.Values.Select(v =>
                            new TenantPropValueModel(tenant.Id, m.Id, v)));
                    await DbContext.TenantPropValues.AddRangeAsync(tenantPropValues);

                    //保存限制
                    var tenantPropRestrictions = tenantPropValueModels.Select(m =>
                        new TenantPropRestrictionModel(tenant.Id, m.Id, m.AllowSubTenantEditing,
                            m.AllowSubTenantViewing));
                    await DbContext.TenantPropRestrictions.AddRangeAsync(tenantPropRestrictions);
                }
            }

            //添加3个内置角色
            var roleOrgAdmin = new RoleModel(RoleStorageConsts.RoleOrgAdminName, tenant.Id){IsBuiltin = true};
            // Approver and everyone are built-in roles of the new tenant alongside the admin role
            // above; everyone is built with a three-argument constructor whose first argument is
            // tenant.Id.
            var roleOrgApprover = new RoleModel(RoleStorageConsts.RoleOrgApproverName, tenant.Id){IsBuiltin = true};
            var roleOrgEveryone = new RoleModel(tenant.Id, RoleStorageConsts.RoleOrgEveryoneName, tenant.Id){IsBuiltin = true};
            // All three roles are tracked together and written by the final save.
            await DbContext.Roles.AddRangeAsync(roleOrgAdmin, roleOrgApprover, roleOrgEveryone);

            //给管理员角色赋系统全部权限，除了用户管理、角色管理
            var adminRolePermissions = DbContext.Permissions
            .Where(p => p.Enabled
                && p.Name.ToUpper() != "assign-manage-user".ToUpper()
                && p.Name.ToUpper() != "manage-user".ToUpper())
            .Select(p => new RolePermissionModel(roleOrgAdmin.Id,p.Name));
            // The admin role gets every enabled permission except the two user-management names.
            // Those names are compared by upper-casing both sides, so differences in case do not
            // matter.
            await DbContext.RolePermissions.AddRangeAsync(adminRolePermissions);
            
            //审批人角色拥有的权限
            await DbContext.RolePermissions.AddRangeAsync(
                new RolePermissionModel(roleOrgApprover.Id, PermissionStorageConsts.ViewReport.Name),
                new RolePermissionModel(roleOrgApprover.Id, PermissionStorageConsts.ViewDashboard.Name));

            // One save writes the tenant, its property rows, its roles and its role permissions
            // together.
            await DbContext.SaveChangesAsync();

            return tenant;
        }

        /// <inheritdoc />
        public async Task UpdateAsync(string tenantId, TenantUpdateModel model)
        {
            // The global tenant cannot be edited, and the call returns without an error.
            if (tenantId.IsGlobalTenant())
            {
                return;
            }

            var tenant = await DbContext.Tenants.FindAsync(tenantId);

            //更新组织名
            tenant.Name = model.Name;
            tenant.Description = model.Description;
            //保存
            DbContext.Tenants.Update(tenant);

            //删除属性值
            var deletingTenantPropValues = DbContext.TenantPropValues.Where(p => p.TenantId == tenantId).ToList();
            // Properties are replaced wholesale. Every existing value and restriction for the
            // tenant is removed first, so a property left out of the model is cleared, and an
            // empty Props leaves the tenant with none.
            DbContext.TenantPropValues.RemoveRange(deletingTenantPropValues);
            //删除属性限制
            var deletingTenantPropRestrictions =
                DbContext.TenantPropRestrictions.Where(p => p.TenantId == tenantId).ToList();
            DbContext.TenantPropRestrictions.RemoveRange(deletingTenantPropRestrictions);

            //创建属性值
            if (!model.Props.IsNullOrEmpty())
            {
                //矫正传递的模型数据
                var tenantPropValueModels = CorrectTenantPropValueModels(tenant, model.Props, out var invalidTenantPropValueModels);

                //有效性检查
                if (invalidTenantPropValueModels.Any())
                {
                    // This throw comes before SaveChangesAsync, so this call does not persist the
                    // removals above.
                    throw new InvalidTenantPropValueModelsException(invalidTenantPropValueModels);
                }

                //保存值
                if (tenantPropValueModels.Any())
                {
                    var tenantPropValues = tenantPropValueModels
                        .Where(m => m.Values != null)
                        .SelectMany(m => m.Values.Select(v =>
                            new TenantPropValueModel(tenant.Id, m.Id, v)));
                    await DbContext.TenantPropValues.AddRangeAsync(tenantPropValues);

                    //保存限制
                    var tenantPropRestrictions = tenantPropValueModels.Select(m =>
                        new TenantPropRestrictionModel(tenant.Id, m.Id, m.AllowSubTenantEditing,
                            m.AllowSubTenantViewing));
                    await DbContext.TenantPropRestrictions.AddRangeAsync(tenantPropRestrictions);
                }
            }

            await DbContext.SaveChangesAsync();
        }

        /// <inheritdoc />
        public override async Task DeleteAsync(string key)
        {
            // The global tenant is never deleted. Other keys are loaded and handed to the model
            // overload of DeleteAsync.
            if (!key.IsGlobalTenant())
            {
                var tenant = await DbContext.Tenants.FindAsync(key);
                await DeleteAsync(tenant);
            }
        }

        /// <inheritdoc />
        public override Task DeleteRangeAsync(IEnumerable<string> keys)
        {
            // Bulk deletion is refused. Callers must delete tenants one at a time through
            // DeleteAsync.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public override Task DeleteRangeAsync(IEnumerable<TenantModel> models)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the path of each ancestor, nearest first: "/A/B/C" gives "/A/B" and then "/A".
        /// The loop stops when the only "/" left is at index 0, so the root segment itself is not
        /// returned.
        /// </summary>
        private IEnumerable<string> GetAncestorTenantsPaths(string tenantPath)
        {
            //空路径，直接返回
            if (string.IsNullOrEmpty(tenantPath) || Consts.GlobalTenant.Path == tenantPath)
            {
                return Enumerable.Empty<string>();
            }

            //祖先组织的路径
            var ancestorPaths = new List<string>();

            var path = tenantPath;
            //有父级就添加，直到无父级
            while (path.LastIndexOf('/') > 0)
            {
                // Takes everything before the last "/", which is the parent's path.
                var parentPath = path[..path.LastIndexOf('/')];
                ancestorPaths.Add(parentPath);
                path = parentPath;
            }

            return ancestorPaths;
        }

        /// <summary>
        /// 取得祖先组织
        /// </summary>
        private IEnumerable<TenantModel> GetAncestorTenantsById(string tenantId)
        {
            // An unknown id gives an empty sequence instead of an error.
            var tenant = DbContext.Tenants.Find(tenantId);
            if (tenant is null)
            {
                return Enumerable.Empty<TenantModel>();
            }

            return GetAncestorTenantsByPath(tenant.Path);
        }

        /// <summary>
        /// 取得祖先组织
        /// </summary>
        private IEnumerable<TenantModel> GetAncestorTenantsByPath(string tenantPath)
        {
            // The paths come nearest first, but the query below does not keep that order.
            var paths = GetAncestorTenantsPaths(tenantPath);

            if (!paths.Any())
            {
                return Enumerable.Empty<TenantModel>();
            }

            //返回
            var ancestorTenants = DbContext.Tenants.Where(t => paths.Contains(t.Path));
            // The query is returned without being run, so it runs against the database each time
            // the caller enumerates it.
            return ancestorTenants;
        }

        /// <summary>
        /// 通过租户路径，获取租户祖先Id列表
        /// </summary>
        /// <param name="tenantPath"></param>
        /// <returns></returns>
        private IEnumerable<string> GetAncestorTenantsIdsByTenantPath(string tenantPath)
        {
            // This is the same prefix matching as GetAncestorTenantsByPath, but it selects only
            // ids.
            var paths = GetAncestorTenantsPaths(tenantPath);

            if (!paths.Any())
            {
                return Enumerable.Empty<string>();
            }

            //返回
            var ancestorTenantIds = DbContext.Tenants
                .Where(t => paths.Contains(t.Path))
                .Select(t => t.Id);

            return ancestorTenantIds;
        }

        /// <inheritdoc />
        public Task<IEnumerable<TenantBizModel>> GetAncestorTenantsAsync(string tenantId)
            => Task.Run(() => (GetAncestorTenantsById(tenantId)).Select(t=>t.ToBizModel()));

        /// <inheritdoc />
        public async Task<IEnumerable<TenantBizModel>> GetAllSubTenantsAsync(string tenantId, bool includeSelf = false)
        {
            // A missing tenant gives an empty result.
            var tenant = await DbContext.Tenants.FindAsync(tenantId);

            if (tenant is null)
            {
                return Enumerable.Empty<TenantBizModel>();
            }

            // The trailing "/" keeps siblings that share a prefix out of the result: "/A" matches
            // "/A/B" but not "/AB". With includeSelf, the tenant itself is added by id.
            return (await DbContext.Tenants.Where(t => t.Path.StartsWith(tenant.Path + "/")
                || (includeSelf && t.Id == tenantId)).ToListAsync())
                .Select(t => t.ToBizModel());
        }


        /// <inheritdoc />
        public async Task<TenantBizModel?> FindBizModelByPathAsync(string tenantPath)
        {
            // The match ignores case because both sides are upper-cased. Unlike the multi-path
            // lookup below, the input is not trimmed.
            var upperPath = tenantPath.ToUpper();
            var tenant = await DbContext.Tenants.FirstOrDefaultAsync(t => t.Path != null && t.Path.ToUpper() == upperPath);

            return tenant is null ? null : await GetTenantInfoAsync(tenant);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<TenantBizModel>> FindBizModelsByPathsAsync(IEnumerable<string> tenantPaths, bool sort = false)
        {
            if (tenantPaths.IsNullOrEmpty())
            {
                return Enumerable.Empty<TenantBizModel>();
            }

            // Blank paths are dropped, and the rest are upper-cased and trimmed before being
            // matched against the upper-cased stored paths.
            var upperPaths = tenantPaths.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.ToUpper().Trim());
            
            var tenants = await DbContext.Tenants.Where(t => t.Path != null && upperPaths.Contains(t.Path.ToUpper()))
                .Select(t=>t.ToBizModel()).ToListAsync();

            if (!sort)
            {
                return tenants;
            }

            // When sorting is asked for, each tenant's list of order numbers from GetTenantOrders
            // is compared with Util.NumberListComparer.
            var records = tenants.Select(t => new
            {
                Tenant = t,
                Orders = GetTenantOrders(t).ToList(),
            });
            return records.OrderBy(r => r.Orders, Util.NumberListComparer).Select(r => r.Tenant);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<TenantBizModel>> FindBizModelsByIdsAsync(IEnumerable<string> tenantIds)
        {
            // Null or empty input gives an empty result without a query.
            if (tenantIds.IsNullOrEmpty())
            {
                return Enumerable.Empty<TenantBizModel>();
            }

            return await DbContext.Tenants.Where(t => tenantIds.Contains(t.Id)).Select(t => t.ToBizModel()).ToListAsync();
        }

        /// <inheritdoc />
        public async Task MoveTenantAsync(string tenantId, int offset)
        {
            // A zero offset or the global tenant leaves the order unchanged.
            if (offset == 0 || tenantId.IsGlobalTenant())
            {
                return;
            }

            var tenant = await DbContext.Tenants.FindAsync(tenantId);
            if (tenant is null)
            {
                return;
            }

            //外部组织个数（不含内置组织）
            var extTenantsCount = DbContext.Tenants.Count(t => t.Id != Consts.GlobalTenant.Id &&
                t.ParentTenantId == tenant.ParentTenantId);

            // Worked example for moving forward: five siblings with orders 0 to 4 and the tenant
            // at 1. An offset of 10 gives 11, which is capped to 4. Siblings at 2, 3 and 4 each
            // drop by one, and the tenant takes 4.
            var newOrder = tenant.Order + offset;
            if (offset > 0)
            {
                //向后移动
                if (newOrder >= extTenantsCount)
                {
                    // The cap uses the sibling count, which excludes the global tenant, so the
                    // last valid slot is count minus one.
                    newOrder = extTenantsCount - 1;
                }

                //排序在(tenant.Order, newOrder]区间的外部组织向前移一位
                var movingTenants = DbContext.Tenants.Where(t => t.Id != Consts.GlobalTenant.Id &&
                    t.ParentTenantId == tenant.ParentTenantId &&
                    t.Order > tenant.Order &&
                    t.Order <= newOrder);
                // Each use of movingTenants runs the query again. The database still holds the old
                // orders until the save, so the same rows return as the tracked, already changed
                // instances.
                if (movingTenants.Any())
                {
                    foreach (var otherTenant in movingTenants)
                    {
                        otherTenant.Order--;
                    }

                    DbContext.Tenants.UpdateRange(movingTenants);
                }
            }
            else
            {
                //向前移动
                if (newOrder < 0)
                {
                    // Worked example for moving back: the tenant is at 3 and the offset is -5,
                    // giving -2, which is raised to 0. Siblings at 0, 1 and 2 each rise by one.
                    newOrder = 0;
                }

                //排序在[newOrder, tenant.Order)区间的外部组织向后移一位
                var movingTenants = DbContext.Tenants.Where(t => t.Id != Consts.GlobalTenant.Id &&
                    t.ParentTenantId == tenant.ParentTenantId &&
                    t.Order < tenant.Order &&
                    t.Order >= newOrder);
                if (movingTenants.Any())
                {
                    foreach (var otherTenant in movingTenants)
                    {
                        otherTenant.Order++;
                    }

                    DbContext.Tenants.UpdateRange(movingTenants);
                }
            }

            //放置指定组织
            tenant.Order = newOrder;
            DbContext.Tenants.Update(tenant);

            // The tenant's new order and the shifted siblings are saved together.
            await DbContext.SaveChangesAsync();
        }

        /// <inheritdoc />
        public async Task<string> FindTenantIdByPathAsync(string tenantPath)
        {
            // The lookup ignores case. When no tenant matches, it returns an empty string instead
            // of null.
            var upperPath = tenantPath.ToUpper();
            var tenant = await DbContext.Tenants.FirstOrDefaultAsync(t => t.Path != null && t.Path.ToUpper() == upperPath);

            return tenant?.Id ?? string.Empty;
        }

        /// <inheritdoc />
        [SuppressMessage("ReSharper", "MergeIntoPattern")]
        public async Task<string> GetIdPathByIdAsync(string tenantId)
        {
            // A null or empty id gives an empty string.
            if (string.IsNullOrEmpty(tenantId))
            {
                return string.Empty;
            }

            // Sorting by path length puts the root-most ancestor first, because each ancestor's
            // path is a prefix of its descendants' paths.
            var ancestorTenantsInfo = (await GetAncestorTenantsAsync(tenantId))
                .ToList()
                .OrderBy((t) => t.Path.Length);

            // With ancestor ids "a" and "b" and tenant "c", the result is "/a/b/c". A tenant with
            // no ancestors gives "/c".
            return "/" + string.Join('/',
                ancestorTenantsInfo.Select(t=>t.Id).Append(tenantId));
        }
    }
}
