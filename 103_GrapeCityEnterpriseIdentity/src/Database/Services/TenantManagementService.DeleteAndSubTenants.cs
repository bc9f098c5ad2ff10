/*
 * Deletes a tenant together with every tenant whose path lies beneath it, and reads a tenant's
 * subtree either as business models or as roles. All three methods find descendants the same way,
 * by matching the tenant's Path plus "/" as a prefix. DeleteAsync closes the gap in sibling Order
 * values and removes descendants and user default-tenant rows. It then saves once and raises a
 * "TenantsDeleted" notification.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Utility;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public partial class TenantManagementService :
        ModelManagementServiceBase<string, TenantModel, TenantBizModel>,
        ITenantManagementService
    {
        /// <summary>
        /// Does nothing when model is null or is the global tenant; every tracked change below is
        /// committed by the single SaveChangesAsync call.
        /// </summary>
        public override async Task DeleteAsync(TenantModel model)
        {
            // 全局租户禁止删除
            if (model != null && !Util.IsGlobalTenant(model.Id))
            {
                // 减少兄弟租户的排序顺序
                IQueryable<TenantModel> sibliingTenants = DbContext.Tenants
                    .Where(t => t.Id != Consts.GlobalTenant.Id && t.ParentTenantId == model.ParentTenantId && t.Order > model.Order);
                if (sibliingTenants.Any())
                {
                    // Example: deleting the sibling with Order 2 among Orders 1..4 turns 3 and 4
                    // into 2 and 3, keeping the sequence gap-free.
                    foreach (var t in sibliingTenants)
                    {
                        t.Order--;
                    }
                    DbContext.Tenants.UpdateRange(sibliingTenants);
                }

                // 删除相关租户
                var relatedTenants = DbContext.Tenants
                    .Where(t => t.Path.StartsWith(string.Format("{0}/", model.Path)))
                    .ToList();
                if (relatedTenants.Any())
                {
                    DbContext.Tenants.RemoveRange(relatedTenants);
                }

                // 删除用户默认租户
                var tenantIds = relatedTenants.Select(t => t.Id).ToList();
                // The "/" suffix in the prefix match excludes the tenant's own path, so its id is
                // added here to also clear default-tenant rows pointing at it.
                tenantIds.Add(model.Id);
                var defaultTenants = DbContext.UserDefaultTenants.Where(t => tenantIds.Contains(t.TenantId));
                if (defaultTenants.Any())
                {
                    DbContext.UserDefaultTenants.RemoveRange(defaultTenants);
                }

                // 删除当前租户
                DbContext.Tenants.Remove(model);
                await DbContext.SaveChangesAsync();

                // The notification lists the deleted tenant first, then its descendants; it is
                // only reached if SaveChangesAsync did not throw.
                var delTenants = new List<TenantModel>() { model };
                delTenants.AddRange(relatedTenants);
                _identityNotifyCenter.Trigger("TenantsDeleted",
                    JObject.FromObject(new
                    {
                        data = delTenants
                    }));
            }
        }

        public async Task<IEnumerable<TenantBizModel>> GetSubTenantModelsAsync(string tenantId, bool includeSelf, TenantOptions options = null)
        {
            // The global tenant yields an empty result, as does an unknown id below.
            if (Util.IsGlobalTenant(tenantId)) return Enumerable.Empty<TenantBizModel>();

            var tenant = await DbContext.Tenants.FindAsync(tenantId);
            if (tenant == null) return Enumerable.Empty<TenantBizModel>();

            // Appending "/" keeps a path like "a/b2" from matching when the tenant's path is
            // "a/b".
            var tenants = await DbContext.Tenants
                .Where(t => t.Path.StartsWith(string.Format("{0}/", tenant.Path)))
                .ToListAsync();

            if (includeSelf)
            {
                // Inserting at index 0 puts the requested tenant ahead of its descendants.
                tenants.Insert(0, tenant);
            }

            // All property, value and restriction rows are loaded unfiltered and passed to
            // GetTenantBizModelsAsync for building the models.
            var tenantProps = DbContext.TenantProps.ToList();
            var tenantPropValues = DbContext.TenantPropValues.ToList();

            var tenantPropRestrictions = DbContext.TenantPropRestrictions.ToList();

            return await GetTenantBizModelsAsync(tenants, tenantProps, tenantPropValues, tenantPropRestrictions, null);
        }

        public async Task<IEnumerable<RoleBizModel>> GetSubTenantRolesAsync(string tenantId, bool includeSubTenantRoles, RoleOptions options = null)
        {
            var tenant = await DbContext.Tenants.FindAsync(tenantId);
            if (tenant == null) return await Task.FromResult(Enumerable.Empty<RoleBizModel>());

            var tenantIds = new List<string>() { tenant.Id };
            if (includeSubTenantRoles)
            {
                IEnumerable<string> treeTenantIds = DbContext.Tenants
                    .AsNoTracking()
                    .Where(t => t.Path.StartsWith(string.Format("{0}/", tenant.Path)))
                    .Select(t => t.Id)
                    ;

                tenantIds = tenantIds.Concat(treeTenantIds).ToList();
            }

            // Only roles whose Id differs from their TenantId are returned, with their user roles
            // and permissions included.
            return DbContext.Roles
                .AsNoTracking()
                .Where(r => r.Id != r.TenantId && tenantIds.Contains(r.TenantId))
                .Include(r => r.UserRoles)
                .Include(r => r.Permissions)
                .Select(r => r.ToBizModel());
        }
    }
}
