/*
 * Finds the users who belong to a tenant, optionally including users of every tenant nested
 * beneath it, and builds business models holding each user's roles, tenant memberships and
 * properties. GetTenantUserBizModels first calls GetTenantUsers. It then loads roles, memberships
 * and properties in one query each, for all the returned user ids. Finally it matches these rows
 * to each user in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Utility;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public partial class TenantManagementService : ModelManagementServiceBase<string, TenantModel, TenantBizModel>, ITenantManagementService
    {
        public async Task<IEnumerable<UserModel>> GetTenantUsers(string tenantId, bool includeSubTenantUsers)
        {
            // The global tenant returns every user, whatever includeSubTenantUsers says.
            if (Util.IsGlobalTenant(tenantId))
                return await DbContext.Users.AsNoTracking().ToListAsync();

            var tenant = await DbContext.Tenants.FindAsync(tenantId);
            // An unknown tenant id yields an empty sequence rather than null.
            if (tenant == null)
                return Enumerable.Empty<UserModel>();

            // This picks all descendants, not only direct children: for path "a", both "a/x" and
            // "a/x/y" match. The trailing slash keeps a sibling such as "ab" out.
            var tenantIds = DbContext.Tenants
                .AsNoTracking()
                .Where(t => t.Path.StartsWith(string.Format("{0}/", tenant.Path)))
                .Select(t => t.Id)
                .ToList();
            // The tenant's own id is added so its direct members are counted alongside the
            // descendants.
            tenantIds.Add(tenantId);

            // This query is not run here; it is composed into the users query below.
            var userIds = includeSubTenantUsers
                            ? DbContext.UserTenants.AsNoTracking().Where(ut => tenantIds.Contains(ut.TenantId)).Select(ut => ut.UserId)
                            : DbContext.UserTenants.AsNoTracking().Where(ut => ut.TenantId == tenantId).Select(ut => ut.UserId);

            return DbContext.Users.AsNoTracking().Where(u => userIds.Contains(u.Id)).ToList();
        }

        public async Task<IEnumerable<UserBizModel>> GetTenantUserBizModels(string tenantId, bool includeSubTenantUsers)
        {
            var users = await GetTenantUsers(tenantId, includeSubTenantUsers);
            var userIds = users.Select(u => u.Id).ToList();
            // The result is enumerated more than once, so an existing list is reused instead of
            // being copied again.
            var usersRef = users as IList<UserModel> ?? users.ToList();
            var roles = await DbContext.UserRoles.AsNoTracking().Where(ur => userIds.Contains(ur.UserId)).ToListAsync();
            var userTenants = await DbContext.UserTenants.AsNoTracking().Where(ut => userIds.Contains(ut.UserId)).ToListAsync();
            var userProperties = await DbContext.UserProperties.AsNoTracking().Where(up => userIds.Contains(up.UserId))
                .ToListAsync();

            // Properties, Roles and Tenants are deferred filters over the loaded lists; a user
            // with no rows gets empty sequences.
            return usersRef.Select(user => new UserBizModel
            {
                Id = user.Id,
                UserName = user.UserName,
                Password = user.Password,
                Email = user.Email,
                EmailConfirmed = user.EmailConfirmed,
                PhoneNumber = user.PhoneNumber,
                PhoneNumberConfirmed = user.PhoneNumberConfirmed,
                EnableTwoFactorAuth = user.EnableTwoFactorAuth,
                Properties = userProperties
                    .Where(up => up.UserId == user.Id)
                    .Select(up => new NameValueModel { Name = up.Name, Value = up.Value }),
                Roles = roles
                    .Where(ur => ur.UserId == user.Id)
                    .Select(ur => ur.RoleId),
                Tenants = userTenants
                    .Where(ut => ut.UserId == user.Id)
                    .Select(ut => ut.TenantId),
            });
        }
    }
}
