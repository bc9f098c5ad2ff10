/*
 * Lists a tenant's users as business models, and can also include users of its descendant tenants.
 * The global tenant returns every user directly. Any other tenant is looked up by id, and its
 * descendants are found by path prefix. The resulting user ids drive three in-memory lookups keyed
 * by user id: role assignments, tenant memberships and custom properties. Each user's model
 * conversion receives all three lookups.
 */
using System.Diagnostics.CodeAnalysis;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Utility;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database.Services;

public partial class TenantManagementService : ModelManagementServiceBase<string, TenantModel, TenantBizModel>, ITenantManagementService
{
    public async Task<IEnumerable<UserBizModel>> GetTenantUsersAsync(string tenantId, bool includeSubTenantUsers = false)
    {
        if (Util.IsGlobalTenant(tenantId))
        {
            // The global tenant returns every user through plain conversion, without the role,
            // membership and property lookups built below.
            return await DbContext.Users.AsNoTracking().Select(u => u.ToBizModel()).ToListAsync();
        }

        var tenant = await DbContext.Tenants.FindAsync(tenantId);

        if (tenant == null)
        {
            // An unknown tenant id yields an empty sequence, not null.
            return Enumerable.Empty<UserBizModel>();
        }

        // Descendants match by path prefix plus a slash, so for path a/b the tenant a/b/c matches
        // but a/bc does not, and the tenant itself is then added. This set scopes roles and
        // memberships even when sub-tenant users are excluded.
        var tenantIds = DbContext.Tenants.AsNoTracking().Where(t => t.Path.StartsWith(string.Format("{0}/", tenant.Path))).Select(t => t.Id).ToList();
        tenantIds.Add(tenantId);

        IEnumerable<string> userIds;
        if (includeSubTenantUsers)
        {
            userIds = await DbContext.UserTenants
                .AsNoTracking()
                .Where(ut => tenantIds.Contains(ut.TenantId))
                .Select(ut => ut.UserId)
                .ToListAsync();
        }
        else
        {
            userIds = await DbContext.UserTenants
                .AsNoTracking()
                .Where(ut => ut.TenantId == tenantId)
                .Select(ut => ut.UserId)
                .ToListAsync();
        }

        var userRoles = (from ur in await DbContext.UserRoles
                .AsNoTracking()
                .Include(ur => ur.Role).ThenInclude(r => r.Tenant)
                .Where(ur => userIds.Contains(ur.UserId) && tenantIds.Contains(ur.Role.TenantId)).ToListAsync()
            select new { userId = ur.UserId, tenantName = ur.Role.Tenant.Name, roleName = ur.Role.Name })
            .GroupBy(ur => ur.userId)
            .ToDictionary(g => g.Key, g => g.Select(r => new { tenantName = r.tenantName, roleName = r.roleName }));
        // Memberships carry an empty role name so they share the shape of the role entries.
        var userTenants = (from ut in await DbContext.UserTenants.AsNoTracking().Include(ut => ut.Tenant)
                .Where(ut => userIds.Contains(ut.UserId) && tenantIds.Contains(ut.TenantId)).ToListAsync()
            select new { userId = ut.UserId, tenantName = ut.Tenant.Name, roleName = string.Empty })
            .GroupBy(ut => ut.userId)
            .ToDictionary(g => g.Key, g => g.Select(r => new { tenantName = r.tenantName, roleName = r.roleName }));

        // Properties are filtered by user only, not by tenant.
        var userProps = (from up in await DbContext.UserProperties.AsNoTracking()
                .Include(up => up.Property)
                .Where(up => userIds.Contains(up.UserId))
                .ToListAsync()
            select new { userId = up.UserId, propertyName = up.Property.Name, propertyValue = up.PropertyValue })
            .GroupBy(up => up.userId, up => new { key = up.propertyName, value = up.propertyValue })
            .ToDictionary(g => g.Key, g => g.Select(r => new { key = r.key, value = r.value }));

        var users = DbContext.Users.AsNoTracking().Where(u => userIds.Contains(u.Id)).ToList();
        return users.Select(u => u.ToBizModelWithRolesAndProperties(userRoles, userTenants, userProps));
    }
}
