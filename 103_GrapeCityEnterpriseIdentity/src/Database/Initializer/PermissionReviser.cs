/*
 * Brings an existing permission store up to date by adding each permission that is missing by name
 * and granting it to chosen roles in the same step. Revise runs a series of independent blocks.
 * Each block checks Permissions for a name, adds the shared PermissionModel instance from
 * PermissionStorageConsts, queues RolePermissionModel rows and sets the changed flag. The
 * existence checks query stored data, so later queries do not see rows queued earlier in the same
 * call. One SaveChanges at the end commits everything, and a store that already holds every
 * permission causes no save.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class PermissionReviser : IStorageReviser
    {
        /// <summary>
        /// Context shared by every check and add in Revise; the adds stay pending in it until the
        /// final SaveChanges.
        /// </summary>
        private readonly ISDbContext _dbContext;

        public PermissionReviser(ISDbContext dbContext)
        {
            _dbContext = dbContext;
        }
        public void Revise()
        {
            var changed = false;
            // The semantic-model permission goes to each role that holds create-data-source in the
            // stored data. AddRange runs the query and queues one row per such role, or none if no
            // role has that permission.
            if (!_dbContext.Permissions.Any(p => p.Name == PermissionStorageConsts.CreateSemanticModel.Name))
            {
                _dbContext.Permissions.Add(PermissionStorageConsts.CreateSemanticModel);
                var createSemanticModelRoles = _dbContext.RolePermissions.Where(rp =>
                    rp.PermissionName == PermissionStorageConsts.CreateDataSource.Name).Select(rp =>
                    new RolePermissionModel(rp.RoleId, PermissionStorageConsts.CreateSemanticModel.Name));
                _dbContext.RolePermissions.AddRange(createSemanticModelRoles);
                changed = true;
            }
            // The region value is cast to IdentityRegionDefines, and the input-form permission is
            // added only in the Mad region; this block grants it to no role.
            if ((IdentityRegionDefines)IdentityRegionHolder.IdentityRegion == IdentityRegionDefines.Mad)
            {
                if (!_dbContext.Permissions.Any(p => p.Name == PermissionStorageConsts.CreateInputForm.Name))
                {
                    _dbContext.Permissions.Add(PermissionStorageConsts.CreateInputForm);
                    changed = true;
                }
            }

            if (!_dbContext.Permissions.Any(p => p.Name == PermissionStorageConsts.ViewResourcePortal.Name))
            {
                _dbContext.Permissions.Add(PermissionStorageConsts.ViewResourcePortal);
                // A role qualifies if its Id is the admin role id, its Name equals the org admin
                // name, or it holds create-data-source, create-dataset or create-semantic-model.
                // Each match yields one view-resource-portal row. Semantic-model grants queued
                // above are not yet saved, so only stored grants count here.
                var viewResourcePortalRoles = _dbContext.Roles.Include(r => r.Permissions).Where(
                    r => r.Id == RoleStorageConsts.RoleAdmin.Id ||
                         r.Name == RoleStorageConsts.RoleOrgAdminName ||
                         r.Permissions.Any(p => p.PermissionName == PermissionStorageConsts.CreateDataSource.Name ||
                                                p.PermissionName == PermissionStorageConsts.CreateDataSet.Name ||
                                                p.PermissionName == PermissionStorageConsts.CreateSemanticModel.Name)
                ).Select(r =>
                    new RolePermissionModel(r.Id, PermissionStorageConsts.ViewResourcePortal.Name));
                _dbContext.RolePermissions.AddRange(viewResourcePortalRoles);
                changed = true;
            }

            if (!_dbContext.Permissions.Any(p => p.Name == PermissionStorageConsts.ViewRevision.Name))
            {
                _dbContext.Permissions.Add(PermissionStorageConsts.ViewRevision);
                // The built-in Everyone and Admin role ids both receive the permission, as in the
                // allow-sharing block below.
                var everyoneRolePermissions = new RolePermissionModel(RoleStorageConsts.RoleEveryone.Id, PermissionStorageConsts.ViewRevision.Name);
                var adminRolePermissions = new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.ViewRevision.Name);

                _dbContext.RolePermissions.AddRange(everyoneRolePermissions, adminRolePermissions);
                changed = true;
            }

            if (!_dbContext.Permissions.Any(p => p.Name == PermissionStorageConsts.AllowSharing.Name))
            {
                _dbContext.Permissions.Add(PermissionStorageConsts.AllowSharing);
                var everyoneRolePermissions = new RolePermissionModel(RoleStorageConsts.RoleEveryone.Id, PermissionStorageConsts.AllowSharing.Name);
                var adminRolePermissions = new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.AllowSharing.Name);

                _dbContext.RolePermissions.AddRange(everyoneRolePermissions, adminRolePermissions);
                changed = true;
            }

            if (!_dbContext.Permissions.Any(p => p.Name == PermissionStorageConsts.CreateWebpage.Name))
            {
                _dbContext.Permissions.Add(PermissionStorageConsts.CreateWebpage);
                // The admin role gets create-web-page without a check. After that, each role whose
                // Name exactly equals the org admin name gets it, unless a stored row already
                // links that role to it.
                var adminRolePermissions = new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id,
                    PermissionStorageConsts.CreateWebpage.Name);
                _dbContext.RolePermissions.Add(adminRolePermissions);
                // ToArray loads the ids before the loop, so the per-id Any query runs only after
                // the role query has finished.
                var orgAdminIds = _dbContext.Roles
                    .Where(s => s.Name == RoleStorageConsts.RoleOrgAdminName).Select(s => s.Id)
                    .ToArray();
                foreach (var orgAdminId in orgAdminIds)
                {
                    if (!_dbContext.RolePermissions.Any(s =>
                            s.RoleId == orgAdminId && s.PermissionName == PermissionStorageConsts.CreateWebpage.Name))
                    {
                        var orgAdminRolePermission = new RolePermissionModel(orgAdminId,
                            PermissionStorageConsts.CreateWebpage.Name);
                        _dbContext.RolePermissions.Add(orgAdminRolePermission);
                    }
                }
                changed = true;
            }

            // This block and the manage-user and two data-monitoring blocks follow one pattern:
            // add the permission and grant it to the admin role only.
            if (!_dbContext.Permissions.Any(p => p.Name == PermissionStorageConsts.AssignManageUser.Name))
            {
                _dbContext.Permissions.Add(PermissionStorageConsts.AssignManageUser);
                var adminRolePermissions =
                    new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id,
                        PermissionStorageConsts.AssignManageUser.Name);
                _dbContext.RolePermissions.Add(adminRolePermissions);
                changed = true;
            }
            if (!_dbContext.Permissions.Any(p => p.Name == PermissionStorageConsts.ManageUser.Name))
            {
                _dbContext.Permissions.Add(PermissionStorageConsts.ManageUser);
                var adminRolePermissions =
                    new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.ManageUser.Name);
                _dbContext.RolePermissions.Add(adminRolePermissions);
                changed = true;
            }
            if (!_dbContext.Permissions.Any(p => p.Name == PermissionStorageConsts.CreateDataMonitoring.Name))
            {
                _dbContext.Permissions.Add(PermissionStorageConsts.CreateDataMonitoring);
                var adminRolePermissions =
                    new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.CreateDataMonitoring.Name);
                _dbContext.RolePermissions.Add(adminRolePermissions);
                changed = true;
            }

            if (!_dbContext.Permissions.Any(p => p.Name == PermissionStorageConsts.ViewDataMonitoring.Name))
            {
                _dbContext.Permissions.Add(PermissionStorageConsts.ViewDataMonitoring);
                var adminRolePermissions =
                    new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.ViewDataMonitoring.Name);
                _dbContext.RolePermissions.Add(adminRolePermissions);
                changed = true;
            }

            // view-document-information
            if (!_dbContext.Permissions.Any(p => p.Name == PermissionStorageConsts.ViewDocumentInformation.Name))
            {
                _dbContext.Permissions.Add(PermissionStorageConsts.ViewDocumentInformation);
                var everyoneRolePermissions = new RolePermissionModel(RoleStorageConsts.RoleEveryone.Id, PermissionStorageConsts.ViewDocumentInformation.Name);
                // Both sides are upper-cased so that a stored role name differing from
                // RoleOrgAdminName only in letter case still matches and gets a row.
                var orgAdminUpperName = RoleStorageConsts.RoleOrgAdminName.ToUpper();
                var orgAdminRoles = _dbContext.Roles
                    .Where(r => r.Name.ToUpper() == orgAdminUpperName)
                    .Select(r => new RolePermissionModel
                    {
                        RoleId = r.Id,
                        PermissionName = PermissionStorageConsts.ViewDocumentInformation.Name
                    }).ToList();
                var adminRolePermissions = new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.ViewDocumentInformation.Name);
                // The Everyone and Admin rows are appended to the org admin list so that one
                // AddRange queues all of them; with no org admin roles, only these two are added.
                orgAdminRoles.Add(everyoneRolePermissions);
                orgAdminRoles.Add(adminRolePermissions);
                _dbContext.RolePermissions.AddRange(orgAdminRoles);
                changed = true;
            }
            // Skipping SaveChanges when nothing was queued leaves an up-to-date store untouched.
            if (changed)
            {
                _dbContext.SaveChanges();
            }
        }
    }
}
