/*
 * Manages per-tenant property values and user membership of tenants through the shared DbContext
 * of TenantManagementService. Property values are replaced as a whole per tenant and property
 * pair, and a single-valued property keeps at most one row. Membership methods stage removals or
 * inserts on UserTenants, on UserRoles rows reached through roles whose TenantId is the tenant,
 * and on UserDefaultTenants, then commit them with one SaveChangesAsync per call. Lookup methods
 * check membership before building tenant info with GetTenantInfoAsync, and the tenant identified
 * as global gets special handling in several of them.
 */
using Microsoft.EntityFrameworkCore;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Utility;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public partial class TenantManagementService : ModelManagementServiceBase<string, TenantModel, TenantBizModel>, ITenantManagementService
    {
        #region TenantPropValueModel
        /// <summary>
        /// Returns null when the property id is not found; otherwise returns the rows that were
        /// staged for insert and then saved.
        /// </summary>
        public async Task<IEnumerable<TenantPropValueModel>> AddOrUpdateTenantPropValuesAsync(string tenantId, string tenantPropId, IEnumerable<string> values)
        {
            var tenantProp = await DbContext.TenantProps.FindAsync(tenantPropId);
            if (tenantProp is null)
                return null;

            // This query stays deferred, and its emptiness alone decides between the first-insert
            // branch and the replace branch below.
            IEnumerable<TenantPropValueModel> propValues = DbContext.TenantPropValues
                .Where(tpv => tpv.TenantId == tenantId && tpv.TenantPropId == tenantPropId)
                .AsEnumerable();

            if (propValues.IsNullOrEmpty())
            {
                if (!values.IsNullOrEmpty())
                {
                    if (tenantProp.Multivalued)
                    {
                        // For a multivalued property, null or empty strings and duplicates are
                        // dropped, e.g. ["a", "", "a", "b"] becomes rows for "a" and "b".
                        propValues = values
                            .Where(v => !string.IsNullOrEmpty(v))
                            .Distinct()
                            .Select(v => new TenantPropValueModel(tenantId, tenantPropId, v));
                    }
                    else
                    {
                        // A single-valued property stores only the first supplied value, taken as
                        // is without the empty-string filter.
                        propValues = new List<TenantPropValueModel>()
                        {
                            new TenantPropValueModel(tenantId, tenantPropId, values.First())
                        };
                    }

                    await DbContext.TenantPropValues.AddRangeAsync(propValues);
                }
            }
            else
            {
                // Every existing row for the pair is removed before the new set is added, so the
                // call replaces rather than merges.
                var existPropValues = DbContext.TenantPropValues
                    .Where(tpv => tpv.TenantId == tenantId && tpv.TenantPropId == tenantPropId);

                DbContext.TenantPropValues.RemoveRange(existPropValues);
                // Empty strings are filtered only for multivalued properties; a single-valued
                // property keeps them. Null or empty input leaves the pair with no rows.
                propValues = values.IsNullOrEmpty()
                    ? new List<TenantPropValueModel>()
                    : values
                        .Where(v => !tenantProp.Multivalued || !string.IsNullOrEmpty(v))
                        .Distinct()
                        .Select(v => new TenantPropValueModel(tenantId, tenantPropId, v))
                        .ToList();
                // A single-valued property is cut down to the first distinct value, e.g. ["x",
                // "x", "y"] gives distinct ["x", "y"], then only "x".
                if (!tenantProp.Multivalued && propValues.Count() > 1)
                {
                    propValues = new List<TenantPropValueModel>()
                    {
                        propValues.First()
                    };
                }

                await DbContext.TenantPropValues.AddRangeAsync(propValues);
            }

            // Removals and additions are committed together in one save.
            await DbContext.SaveChangesAsync();

            return propValues;
        }

        /// <summary>
        /// Returns the removed rows, or an empty list without saving when none exist.
        /// </summary>
        public async Task<IEnumerable<TenantPropValueModel>> DeleteTenantPropValuesAsync(string tenantId, string tenantPropId)
        {
            var propValues = DbContext.TenantPropValues.Where(tpv => tpv.TenantId == tenantId && tpv.TenantPropId == tenantPropId).ToList();

            if (!propValues.IsNullOrEmpty())
            {
                DbContext.TenantPropValues.RemoveRange(propValues);
                await DbContext.SaveChangesAsync();
            }

            return propValues;
        }
        #endregion

        #region TenantUser
        /// <summary>
        /// Does nothing if the user has no membership row for the tenant; otherwise it removes the
        /// membership, the user's links to this tenant's roles and any default-tenant record, all
        /// in one save.
        /// </summary>
        public async Task DeleteTenantUserAsync(string tenantId, string userId)
        {
            var userTenant = await DbContext.UserTenants.FirstOrDefaultAsync(ut => ut.TenantId == tenantId && ut.UserId == userId);
            if (userTenant is null)
                return;

            DbContext.UserTenants.Remove(userTenant);

            // The join picks UserRoles rows whose role belongs to this tenant, so the user's roles
            // in other tenants stay.
            var userTenantRoles = DbContext.Roles.Where(r => r.TenantId == tenantId).Join(DbContext.UserRoles, r => r.Id, ur => ur.RoleId, (r, ur) => ur).Where(ur => ur.UserId == userId);
            if (userTenantRoles.Any())
                DbContext.UserRoles.RemoveRange(userTenantRoles);

            var userDefaultTenant = await DbContext.UserDefaultTenants.FirstOrDefaultAsync(d => d.UserId == userId && d.TenantId == tenantId);
            if (userDefaultTenant is not null)
                DbContext.UserDefaultTenants.Remove(userDefaultTenant);

            await DbContext.SaveChangesAsync();
        }

        /// <summary>
        /// The save flag skips SaveChangesAsync when none of the three tables had matching rows.
        /// </summary>
        public async Task DeleteTenantUsersAsync(string tenantId, IEnumerable<string> userIds)
        {
            var save = false;

            var userTenants = DbContext.UserTenants.Where(u => u.TenantId == tenantId && userIds.Contains(u.UserId));
            if (userTenants.Any())
            {
                DbContext.UserTenants.RemoveRange(userTenants);
                save = true;
            }

            var userTenantRoles = DbContext.Roles.Where(r => r.TenantId == tenantId).Join(DbContext.UserRoles, r => r.Id, ur => ur.RoleId, (r, ur) => ur).Where(ur => userIds.Contains(ur.UserId));
            if (userTenantRoles.Any())
            {
                DbContext.UserRoles.RemoveRange(userTenantRoles);
                save = true;
            }

            var userDefaultTenants = DbContext.UserDefaultTenants.Where(ut => ut.TenantId == tenantId && userIds.Contains(ut.UserId));
            if (userDefaultTenants.Any())
            {
                DbContext.UserDefaultTenants.RemoveRange(userDefaultTenants);
                save = true;
            }

            if (save)
            {
                await DbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Returns false if either the tenant or the user does not exist. For the tenant whose id
        /// equals Consts.GlobalTenant.Id, any existing user counts as a member without a
        /// UserTenants row.
        /// </summary>
        public async Task<bool> HasTenantUserAsync(string tenantId, string userId)
        {
            if (!await DbContext.Tenants.AnyAsync(t => t.Id == tenantId))
                return false;

            if (!await DbContext.Users.AnyAsync(u => u.Id == userId))
                return false;

            if (tenantId == Consts.GlobalTenant.Id)
                return true;

            return await DbContext.UserTenants.AnyAsync(ut => ut.TenantId == tenantId && ut.UserId == userId);
        }

        /// <summary>
        /// Replaces the tenant's member set with the given ids and returns the matching users as
        /// business models. For a tenant matched by Util.IsGlobalTenant it returns empty and
        /// changes nothing.
        /// </summary>
        public async Task<IEnumerable<UserBizModel>> SetTenantUsersAsync(string tenantId, IEnumerable<string> userIds)
        {
            var rst = Enumerable.Empty<UserBizModel>();
            if (Util.IsGlobalTenant(tenantId))
            {
                return rst;
            }

            var update = false;

            // 1. 清空原有数据
            IQueryable<UserTenantModel> existUserTenants = DbContext.UserTenants.Where(ut => ut.TenantId == tenantId);
            // Every current membership is removed first, so ids that are still listed are inserted
            // again below.
            if (existUserTenants.Any())
            {
                DbContext.UserTenants.RemoveRange(existUserTenants);
                update = true;
            }

            IQueryable<UserRoleModel> userRoles = DbContext.Roles
                    .Where(r => r.TenantId == tenantId)
                    .Join(DbContext.UserRoles, r => r.Id, ur => ur.RoleId, (r, ur) => ur);

            if (userIds.IsNullOrEmpty())
            {
                if (userRoles.Any())
                {
                    DbContext.UserRoles.RemoveRange(userRoles);
                    update = true;
                }
            }
            else
            {
                // Ids with no matching user are ignored and get no membership row.
                var users = DbContext.Users.Where(u => userIds.Contains(u.Id)).ToList();
                if (users.Any())
                {
                    await DbContext.UserTenants.AddRangeAsync(users.Select(u => new UserTenantModel(u.Id, tenantId)));
                    update = true;

                    rst = users.Select(u => u.ToBizModel());
                }

                // Only tenant role links of users dropped from the list are removed. If u1 and u2
                // hold roles here and userIds is [u2, u3], only u1's links go.
                var removedUserRoles = userRoles.Where(ur => !userIds.Contains(ur.UserId));
                if (removedUserRoles.Any())
                {
                    DbContext.UserRoles.RemoveRange(removedUserRoles);
                    update = true;
                }
            }

            // Nothing is saved unless some step staged a change.
            if (update)
            {
                await DbContext.SaveChangesAsync();
            }

            return rst;
        }

        /// <summary>
        /// Lists users with no membership row in the tenant, read without change tracking; a tenant
        /// matched by Util.IsGlobalTenant yields an empty result.
        /// </summary>
        public async Task<IEnumerable<UserBizModel>> GetNonTenantUsersAsync(string tenantId)
        {
            if (Util.IsGlobalTenant(tenantId))
                return Enumerable.Empty<UserBizModel>();

            var tenantUserIds = DbContext.UserTenants.AsNoTracking().Where(ut => ut.TenantId == tenantId).Select(ut => ut.UserId);

            return await DbContext.Users.AsNoTracking()
                .Where(u => !tenantUserIds.Contains(u.Id))
                .Select(u => u.ToBizModel()).ToListAsync();
        }
        #endregion

        #region UserTenantModel
        /// <summary>
        /// Null when the user is not a member or the tenant row cannot be found.
        /// </summary>
        public async Task<TenantBizModel> GetUserTenantInfoByIdAsync(string userId, string tenantId)
        {
            if (!DbContext.UserTenants.Any(ut => ut.UserId == userId && ut.TenantId == tenantId))
                return null;

            var tenant = await DbContext.Tenants.FindAsync(tenantId);

            return tenant is null ? null : await GetTenantInfoAsync(tenant);
        }

        public async Task<TenantBizModel> GetUserTenantInfoByPathAsync(string userId, string tenantPath)
        {
            // Both sides are upper-cased so the path match ignores case, e.g. "/Sales" matches a
            // stored "/SALES". Tenants with a null Path are skipped.
            var upperPath = tenantPath.ToUpper();
            var tenant = await DbContext.Tenants.FirstOrDefaultAsync(t => t.Path != null && t.Path.ToUpper() == upperPath);

            if (tenant is null)
                return null;

            return DbContext.UserTenants.Any(ut => ut.UserId == userId && ut.TenantId == tenant.Id)
                ? await GetTenantInfoAsync(tenant)
                : null;
        }

        /// <summary>
        /// Collects the Order values of the ancestor tenants, sorted by shortest Path first, then
        /// appends the tenant's own Order last.
        /// </summary>
        private IEnumerable<int> GetTenantOrders(TenantBizModel tenant)
        {
            var orders = GetAncestorTenantsByPath(tenant.Path).OrderBy(t => t.Path.Length).Select(t => t.Order).ToList();

            orders.Add(tenant.Order);

            return orders;
        }
        #endregion
    }
}
