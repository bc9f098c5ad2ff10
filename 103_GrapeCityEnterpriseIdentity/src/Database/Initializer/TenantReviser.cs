/*
 * Repairs tenants whose Path is null by giving each a path built from its name, an order taken
 * from alphabetical position and a creation time. For each repaired tenant it then adds a builtin
 * org-admin role and a builtin org-everyone role, and grants permissions to them. It also adds the
 * global tenant if no row has its Id. A single SaveChanges runs at the end, and only when one of
 * these branches changed something.
 */
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Database.Initializer;

public class TenantReviser : IStorageReviser
{
    private readonly ISDbContext _dbContext;

    public TenantReviser(ISDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public void Revise()
    {
        var isModified = false;
        // Sorting by Name makes Order the alphabetical rank among repaired tenants only; for
        // example, names "b" and "a" get Order 1 and 0.
        var tenants = _dbContext.Tenants
            .Where(t => t.Path == null)
            .OrderBy(t => t.Name)
            .ToList();
        // reconstruct tenant path
        if (tenants.Any())
        {
            for (int i = 0; i < tenants.Count; i++)
            {
                // A tenant named "sales" gets the path "/sales".
                tenants[i].Path = '/' + tenants[i].Name;
                tenants[i].Order = i;
                // Every tenant repaired in one run gets a CreateTime from its own DateTime.UtcNow
                // call, so the values may differ slightly.
                tenants[i].CreateTime = DateTime.UtcNow;
            }

            _dbContext.Tenants.UpdateRange(tenants);

            //Prepare builtin org admin and everyone in tenant for following settings
            var orgAdminRoles = tenants.Select(t => new RoleModel(RoleStorageConsts.RoleOrgAdminName, t.Id) { IsBuiltin = true }).ToList();
            var orgEveryoneRoles = tenants.Select(t => new RoleModel(t.Id, RoleStorageConsts.RoleOrgEveryoneName, t.Id) { IsBuiltin = true }).ToList();
            _dbContext.Roles.AddRange(orgAdminRoles.Concat(orgEveryoneRoles));

            //宽泛的权限设计，org admin有所有tenant下的权限
            var r1 = _dbContext.Permissions
                .Where(p => p.Enabled)
                .ToList()
                .SelectMany(p => orgAdminRoles.Select(r => new RolePermissionModel(r.Id, p.Name)));
            //宽泛的权限设计，org everyone有分享给everyone的权限
            var r2 = _dbContext.Permissions
                .Where(p => p.Enabled && p.Name == "allow-sharing")
                .ToList()
                .SelectMany(p => orgEveryoneRoles.Select(r => new RolePermissionModel(r.Id, p.Name)));
            // r1 pairs every enabled permission with each org-admin role, and r2 pairs only an
            // enabled "allow-sharing" with each everyone role. Both sequences are lazy and are
            // enumerated here by AddRange.
            _dbContext.RolePermissions.AddRange(r1.Concat(r2));

            isModified = true;
        }

        // This check runs even when no tenant needed repair, so the global tenant is added on any
        // run where it is absent.
        var g = _dbContext.Tenants.FirstOrDefault(t => t.Id == GrapeCity.Enterprise.Identity.Database.Models.Consts.GlobalTenant.Id);
        if (g == null)
        {
            _dbContext.Tenants.Add(GrapeCity.Enterprise.Identity.Database.Models.Consts.GlobalTenant);
            isModified = true;
        }

        // Nothing is saved when no tenant was repaired and the global tenant already exists.
        if(isModified)
        _dbContext.SaveChanges();
    }
}
