/*
 * Makes sure the admin role holds every stored permission and the approver role holds
 * view-dashboard and view-report. It saves once, and only if any row was queued.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class RolePermissionReviser : IStorageReviser
    {
        private readonly ISDbContext _dbContext;

        public RolePermissionReviser(ISDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public void Revise()
        {
            var needSave = false;
            // Both name lists are loaded into memory and their difference is computed there. For
            // example, 18 stored permissions with 16 already granted to admin yield two new admin
            // rows.
            var allPermissions = _dbContext.Permissions.Select(p => p.Name).ToList();
            var adminPermissions = _dbContext.RolePermissions.Where(rp => rp.RoleId == RoleStorageConsts.RoleAdmin.Id).Select(rp => rp.PermissionName).ToList();
            var newPermissions = allPermissions.Where(p1 => !adminPermissions.Contains(p1)).Select(p => new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, p));
            // newPermissions is lazy, so Any and AddRange each enumerate it over the same
            // in-memory lists and see the same result.
            if (newPermissions.Any())
            {
                _dbContext.RolePermissions.AddRange(newPermissions);
                needSave = true;
            }
            CheckAndAddPermission(ref needSave, RoleStorageConsts.RoleApprover.Id, PermissionStorageConsts.VIEW_DASHBOARD);
            CheckAndAddPermission(ref needSave, RoleStorageConsts.RoleApprover.Id, PermissionStorageConsts.VIEW_REPORT);
            if (needSave)
            {
                _dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// The second argument is matched against PermissionName. needSave is passed by ref so that
        /// each call can set the caller's flag; no call clears it.
        /// </summary>
        private void CheckAndAddPermission(ref bool needSave, string roleId, string roleName)
        {
            if (!_dbContext.RolePermissions.Any(rp => rp.RoleId == roleId && rp.PermissionName == roleName))
            {
                _dbContext.RolePermissions.Add(new RolePermissionModel(roleId, roleName));
                needSave = true;
            }
        }
    }
}
