/*
 * Manages roles that belong to tenants: finding a user's tenants and tenant roles, listing,
 * creating and deleting a tenant's roles, and assigning users to a tenant role. Every method works
 * through the shared DbContext, and read-only queries use AsNoTracking. Most writes first reject
 * the global tenant through Util.IsGlobalTenant and act only on roles whose TenantId matches the
 * tenant given. The user-assignment methods call HasTenantRoleAsync first, then add any missing
 * tenant membership for each user before adding role membership, and commit with one
 * SaveChangesAsync.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Utility;
using Microsoft.EntityFrameworkCore;

namespace GrapeCity.Enterprise.Identity.Database.Services;

public partial class TenantManagementService : ModelManagementServiceBase<string, TenantModel, TenantBizModel>, ITenantManagementService
{
	public async Task<IEnumerable<TenantBizModel>> GetUserTenantsInfoAsync(string userId, bool sort = false)
	{
		var tenants = await DbContext.UserTenants.AsNoTracking().Where(ut => ut.UserId == userId).Select(ut => ut.Tenant.ToBizModel()).ToListAsync();
		if (!sort)
		{
			return tenants;
		}		

		// When sort is true, each tenant is paired with its GetTenantOrders list and ordered by
		// Util.NumberListComparer; the result is a deferred in-memory sequence, so that ordering
		// work runs when the caller enumerates it.
		return tenants.Select(t => new { Tenant = t, Orders = GetTenantOrders(t).ToList() })
			.OrderBy(r => r.Orders, Util.NumberListComparer).Select(r => r.Tenant);
	}

	public async Task<Dictionary<string, IEnumerable<string>>> GetUserTenantRolesAsync(string userId)
	{
		var roles = await DbContext.UserRoles.AsNoTracking().Where(ur => ur.UserId == userId)
			.Include(ur => ur.Role)
			.ThenInclude(r => r.Permissions)
			.Select(ur => ur.Role)
			.Where(r => r.TenantId != null).ToListAsync();
		// Roles with a null TenantId were filtered out, so every key is a tenant id. For example,
		// roles "Admin" and "Viewer" in tenant t1 give {"t1": ["admin", "viewer"]}.
		var userTenant = roles.GroupBy(r => r.TenantId);
		return userTenant.ToDictionary(ut => ut.Key, ut => ut.Select(r => r.Name.ToLower()));
	}

	public async Task<IEnumerable<RoleBizModel>> GetTenantRolesAsync(string tenantId, bool includeSubTenantRoles = false)
	{
		if (!includeSubTenantRoles)
		{
			return await DbContext.Roles.AsNoTracking().Where(r => r.TenantId == tenantId).Select(r => r.ToBizModel()).ToListAsync();
		}
		// Sub-tenants are found by path prefix: for path "/a", paths "/a" and "/a/b" match, while
		// "/ab" does not, because "/" is appended before StartsWith.
		var tenantPath = await DbContext.Tenants.Where(t => t.Id == tenantId).Select(t => t.Path).FirstOrDefaultAsync();
		return await DbContext.Roles.AsNoTracking()
			.Include(r => r.Tenant)
			.Where(r => r.Tenant!.Path == tenantPath || r.Tenant!.Path!.StartsWith(tenantPath + "/"))
			.Select(r => r.ToBizModel())
			.ToListAsync();
	}

	public async Task<IEnumerable<RoleBizModel>> GetNonTenantRolesAsync()
	{
		var roles = await DbContext.Roles.AsNoTracking()
			.Where(r => r.TenantId == null)
			.Select(r => r.ToBizModel()).ToListAsync();

		return roles;
	}

	/// <summary>
	/// Returns the input names that are not already roles of the tenant, ignoring case. For
	/// example, ["Admin", "Editor"] against an existing "admin" gives ["Editor"]. The result is
	/// evaluated lazily over roles.
	/// </summary>
	public async Task<IEnumerable<string>> GetNonTenantRolesAsync(string tenantId, IEnumerable<string> roles)
	{
		var tenantRoles = await DbContext.Roles.Where(r => r.TenantId == tenantId).Select(r => r.Name).ToListAsync();
		return roles.Where(r => !tenantRoles.Contains(r, StringComparer.OrdinalIgnoreCase));
	}

	public async Task<IEnumerable<RoleModel>> AddTenantRolesAsync(string tenantId, IEnumerable<string> roleNames)
	{
		IEnumerable<RoleModel> roles = Enumerable.Empty<RoleModel>();
		// Returns an empty sequence when the tenant is global or doesn't exist; otherwise it
		// returns only the roles newly created here.
		if (Util.IsGlobalTenant(tenantId))
		{
			return roles;
		}
		var tenant = await DbContext.Tenants.FindAsync(tenantId!);
		if (tenant == null)
		{
			return roles;
		}

		// Names are trimmed and blank ones dropped. A name that matches an existing role of the
		// tenant, ignoring case, is skipped instead of duplicated.
		var validRoleNames = roleNames.Select(n => n.Trim()).Where(n => !string.IsNullOrWhiteSpace(n)).ToList();
		var existRoles = DbContext.Roles.Where(r => r.TenantId == tenantId).Select(r => r.Name).ToList();
		roles = validRoleNames.Where(n => !existRoles.Contains(n, StringComparer.OrdinalIgnoreCase)).Select(n => new RoleModel(n, tenantId!)).ToList();
		if (roles.Any())
		{
			await DbContext.Roles.AddRangeAsync(roles);
			await DbContext.SaveChangesAsync();
		}

		return roles;
	}

	public async Task DeleteTenantRoleAsync(string tenantId, string roleId)
	{
		if (Util.IsGlobalTenant(tenantId))
		{
			return;
		}

		var role = await DbContext.Roles.FindAsync(roleId);
		// A role that belongs to another tenant, or doesn't exist, is left alone without an error.
		if (role != null && role.TenantId == tenantId)
		{
			DbContext.Roles.Remove(role);
			await DbContext.SaveChangesAsync();
		}
	}

	public async Task DeleteTenantRolesAsync(string tenantId, IEnumerable<string> roleIds)
	{
		if (Util.IsGlobalTenant(tenantId))
		{
			return;
		}
		// The roleIds filter is combined with the tenant filter, so ids of roles in other tenants
		// are ignored.
		var roles = DbContext.Roles.Where(r => r.TenantId == tenantId && roleIds.Contains(r.Id));
		if (!roles.IsNullOrEmpty())
		{
			DbContext.Roles.RemoveRange(roles);
			await DbContext.SaveChangesAsync();
		}
	}

	public async Task<bool> HasTenantRoleAsync(string tenantId, string roleId)
	{
		if (Util.IsGlobalTenant(tenantId))
		{
			return false;
		}
		// Returns false for the global tenant, for an unknown tenant, or for a role that isn't in
		// that tenant.
		var hasTenant = await DbContext.Tenants.AnyAsync(t => t.Id == tenantId);
		if (!hasTenant)
		{
			return false;
		}
		var hasRole = await DbContext.Roles.AnyAsync(r => r.Id == roleId && r.TenantId == tenantId);
		if (!hasRole)
		{
			return false;
		}
		return true;
	}

	public async Task<RoleBizModel> GetTenantRoleAsync(string tenantId, string roleId)
	{
		var role = await DbContext.Roles.Include(r => r.UserRoles).Include(r => r.Permissions)
			.FirstOrDefaultAsync(r => r.Id == roleId && r.TenantId == tenantId);
		// Yields null when no role matches both ids. This method has no global-tenant check.
		return role?.ToBizModel()!;
	}

	public async Task<RoleBizModel> GetTenantRoleByNameAsync(string tenantId, string roleName)
	{
		// Both sides are upper-cased, so the name match ignores case.
		var role = await DbContext.Roles.FirstOrDefaultAsync(r => r.TenantId == tenantId && r.Name.ToUpper() == roleName.ToUpper());
		return role?.ToBizModel()!;
	}

	/// <summary>
	/// Checks each link in order: tenant, role within tenant, user, user's tenant membership, and
	/// user's role membership. The first missing link returns false.
	/// </summary>
	public async Task<bool> HasTenantRoleUserAsync(string tenantId, string roleId, string userId)
	{
		if (Util.IsGlobalTenant(tenantId))
		{
			return false;
		}

		var hasTenant = await DbContext.Tenants.AnyAsync(t => t.Id == tenantId);
		if (!hasTenant)
		{
			return false;
		}

		var hasRole = await DbContext.Roles.AnyAsync(r => r.Id == roleId && r.TenantId == tenantId);
		if (!hasRole)
		{
			return false;
		}

		var hasUser = await DbContext.Users.AnyAsync(u => u.Id == userId);
		if (!hasUser)
		{
			return false;
		}

		var hasUserTenant = await DbContext.UserTenants.AnyAsync(ut => ut.TenantId == tenantId && ut.UserId == userId);
		if (!hasUserTenant)
		{
			return false;
		}

		var hasUserRole = await DbContext.UserRoles.AnyAsync(ur => ur.UserId == userId && ur.RoleId == roleId);
		if (!hasUserRole)
		{
			return false;
		}

		return true;
	}

	public async Task<IEnumerable<UserBizModel>> GetTenantRoleUsersAsync(string tenantId, string roleId)
	{
		if (!await HasTenantRoleAsync(tenantId, roleId))
		{
			return Enumerable.Empty<UserBizModel>();
		}
		// The query isn't materialized; it runs against DbContext when the caller enumerates it.
		var users = DbContext.UserRoles.AsNoTracking().Where(ur => ur.RoleId == roleId).Select(ur => ur.User.ToBizModel());
		return users;
	}

	public async Task AddTenantRoleUsersAsync(string tenantId, string roleId, IEnumerable<string> userIds)
	{
		if (!await HasTenantRoleAsync(tenantId, roleId))
		{
			return;
		}
		bool saveChanges = false;
		// Input ids are kept only if the user exists. Intersect also drops repeated ids, so no
		// duplicate rows are added.
		var allUserIds = DbContext.Users.Select(u => u.Id).ToList();
		var validUserIds = allUserIds.Intersect(userIds);

		var tenantUserIds = DbContext.UserTenants.Where(ut => ut.TenantId == tenantId)
			.Select(ut => ut.UserId).ToList();
		// Users not yet in the tenant get a membership first, which keeps each role holder a
		// member of the role's tenant.
		var tenantUsers = validUserIds.Where(id => !tenantUserIds.Contains(id)).Select(id => new UserTenantModel(id, tenantId));
		if (tenantUsers.Any())
		{	
			await DbContext.UserTenants.AddRangeAsync(tenantUsers);
			saveChanges = true;
		}

		var roleUserIds = DbContext.UserRoles.Where(ur => ur.RoleId == roleId).Select(ur => ur.UserId).ToList();
		var roleUsers = validUserIds.Where(id => !roleUserIds.Contains(id)).Select(id => new UserRoleModel(id, roleId));
		if (roleUsers.Any())
		{
			await DbContext.UserRoles.AddRangeAsync(roleUsers);
			saveChanges = true;
		}

		// The flag makes SaveChangesAsync run once, and only when something was added.
		if (saveChanges)
		{
			await DbContext.SaveChangesAsync();
		}
	}

	public async Task UpdateTenantRoleUsersAsync(string tenantId, string roleId, IEnumerable<string> userIds)
	{
		if (!await HasTenantRoleAsync(tenantId, roleId))
		{
			return;
		}

		// The join keeps only ids of existing users.
		var validUserIds = userIds.Join(DbContext.Users, id => id, u => u.Id, (id, u) => id).ToList();

		// Each id is checked with its own Any query against UserTenants.
		var tenantUsers = validUserIds.Where(id => !DbContext.UserTenants.Any(ut => ut.TenantId == tenantId && ut.UserId == id));
		await DbContext.UserTenants.AddRangeAsync(tenantUsers.Select(id => new UserTenantModel(id, tenantId)));

		// The role's users are replaced: all current role memberships are removed and one is added
		// for each valid id. An empty userIds leaves the role with no users. Tenant memberships of
		// removed users are kept.
		var roleUsers = DbContext.UserRoles.Where(ur => ur.RoleId == roleId);
		DbContext.UserRoles.RemoveRange(roleUsers);
		await DbContext.UserRoles.AddRangeAsync(validUserIds.Select(id => new UserRoleModel(id, roleId)));

		await DbContext.SaveChangesAsync();
	}
}
