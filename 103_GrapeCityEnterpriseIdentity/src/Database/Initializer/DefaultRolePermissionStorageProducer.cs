/*
 * Builds the default role-to-permission pairs that are seeded into storage. Each entry joins a
 * role id from RoleStorageConsts with a permission name from PermissionStorageConsts. The
 * administrator role receives most permissions, while the everyone and approver roles get a few
 * each and the testuser role gets none. One extra pair is appended only when the identity region
 * is CN, so the result depends on IdentityRegionHolder at the moment Produce is called.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Identity.Database.Models;
namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class DefaultRolePermissionStorageProducer : IStorageProducer<RolePermissionModel>
    {
        public IEnumerable<RolePermissionModel> Produce()
        {
            // Pairs hold the role Id, not its display name; for example the everyone role is
            // stored as "everyone" rather than "Everyone". The list is built fresh on every call,
            // so the region check below is evaluated each time.
            var items = new List<RolePermissionModel>
            {
                new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.CreateDataSource.Name),
                new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.CreateSemanticModel.Name),
                new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.CreateDataSet.Name),
                new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.CreateDashboard.Name),
                new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.ViewDashboard.Name),
                new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.CreateReport.Name),
                new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.ViewReport.Name),
                new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.CreateSchedule.Name),
                new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.ViewRevision.Name),
                new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.AllowSharing.Name),
                new RolePermissionModel(RoleStorageConsts.RoleEveryone.Id, PermissionStorageConsts.AllowSharing.Name),
                new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.CreateWebpage.Name),
                new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.ViewResourcePortal.Name),
                new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.AssignManageUser.Name),
                new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.ManageUser.Name),
                new RolePermissionModel(RoleStorageConsts.RoleApprover.Id, PermissionStorageConsts.ViewDashboard.Name),
                new RolePermissionModel(RoleStorageConsts.RoleApprover.Id, PermissionStorageConsts.ViewReport.Name),
                new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.CreateDataMonitoring.Name),
                new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.ViewDataMonitoring.Name),
                new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.ViewDocumentInformation.Name),
                new RolePermissionModel(RoleStorageConsts.RoleEveryone.Id, PermissionStorageConsts.ViewDocumentInformation.Name),
            };

            // Outside CN the result holds the 21 pairs above. With CN, administrator also gets
            // CreateInputForm, which makes 22.
            if (IdentityRegionHolder.IdentityRegion is IdentityRegion.CN)
            {
                items.Add(new RolePermissionModel(RoleStorageConsts.RoleAdmin.Id, PermissionStorageConsts.CreateInputForm.Name));
            }

            return items;
        }
    }
}
