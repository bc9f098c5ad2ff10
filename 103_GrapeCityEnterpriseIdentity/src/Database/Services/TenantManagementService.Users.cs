using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Utility;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database.Services;

public partial class TenantManagementService
{
    /// <summary>
    /// The stored users of a tenant, also of its sub-tenants when asked; every user for the global tenant.
    /// </summary>
    public async Task<IEnumerable<UserModel>> GetTenantUserModelsAsync(string tenantId, bool includeSubTenantUsers = false)
    {
        if (Util.IsGlobalTenant(tenantId))
        {
            return await DbContext.Users.AsNoTracking().ToListAsync();
        }

        var tenant = await DbContext.Tenants.FindAsync(tenantId);
        if (tenant == null)
        {
            return Enumerable.Empty<UserModel>();
        }

        var tenantIds = new List<string> { tenantId };
        if (includeSubTenantUsers)
        {
            tenantIds.AddRange(DbContext.Tenants.AsNoTracking().Where(t => t.Path.StartsWith(string.Format("{0}/", tenant.Path))).Select(t => t.Id));
        }

        var userIds = DbContext.UserTenants.AsNoTracking().Where(ut => tenantIds.Contains(ut.TenantId)).Select(ut => ut.UserId);
        return await DbContext.Users.AsNoTracking().Where(u => userIds.Contains(u.Id)).ToListAsync();
    }

    /// <summary>
    /// Adds the given users to a tenant, keeping its present members; returns the users added.
    /// Membership of the global tenant is implicit, so nothing is stored for it.
    /// </summary>
    public async Task<IEnumerable<UserBizModel>> AddTenantUsersAsync(string tenantId, IEnumerable<string> userIds)
    {
        if (Util.IsGlobalTenant(tenantId) || userIds.IsNullOrEmpty())
        {
            return Enumerable.Empty<UserBizModel>();
        }

        var existUserIds = DbContext.UserTenants.Where(ut => ut.TenantId == tenantId).Select(ut => ut.UserId).ToList();
        var users = DbContext.Users.Where(u => userIds.Contains(u.Id) && !existUserIds.Contains(u.Id)).ToList();
        if (users.Any())
        {
            await DbContext.UserTenants.AddRangeAsync(users.Select(u => new UserTenantModel(u.Id, tenantId)));
            await DbContext.SaveChangesAsync();
        }

        return users.Select(u => u.ToBizModel()).ToList();
    }
}
