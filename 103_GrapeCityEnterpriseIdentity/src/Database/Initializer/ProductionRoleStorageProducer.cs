/*
 * Supplies the roles seeded in Azure dev and production: administrator, everyone and approver.
 * They are returned as the shared static RoleModel instances from RoleStorageConsts.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Identity.Database.Models;
namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class ProductionRoleStorageProducer : IStorageProducer<RoleModel>
    {
        public IEnumerable<RoleModel> Produce()
        {
            return new[]
            {
                RoleStorageConsts.RoleAdmin,
                RoleStorageConsts.RoleEveryone,
                RoleStorageConsts.RoleApprover
            };
        }
    }
}
