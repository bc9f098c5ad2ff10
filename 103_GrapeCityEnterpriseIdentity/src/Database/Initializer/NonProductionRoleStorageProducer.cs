/*
 * Supplies the roles seeded in development. These are the three built-in roles of the production
 * set plus the non-builtin testuser role, returned as the shared static instances from
 * RoleStorageConsts.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Identity.Database.Models;
namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class NonProductionRoleStorageProducer : IStorageProducer<RoleModel>
    {
        public IEnumerable<RoleModel> Produce()
        {
            return new[]
            {
                RoleStorageConsts.RoleAdmin,
                RoleStorageConsts.RoleEveryone,
                RoleStorageConsts.RoleApprover,
                RoleStorageConsts.RoleTester
            };
        }
    }
}
