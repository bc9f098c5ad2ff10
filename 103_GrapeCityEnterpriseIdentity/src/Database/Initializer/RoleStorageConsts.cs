/*
 * Defines the fixed ids and names of the seeded roles and the shared RoleModel instances that the
 * role producers return. The role-permission producer links permissions to these roles through
 * their Id values. Only the tester role is non-builtin, and only administrator has
 * AllowEditPermissions set to false. The org role names are exposed as plain strings, with no
 * model behind them.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public static class RoleStorageConsts
    {
        /// <summary>
        /// Ids are the values that role-permission rows reference. For everyone and approver, the
        /// id and the name differ only in case.
        /// </summary>
        private const string RoleAdminId = "administrator";
        private const string RoleAdminName = "administrator";
        private const string RoleEveryoneId = "everyone";
        private const string RoleEveryoneName = "Everyone";
        private const string RoleApproverId = "approver";
        private const string RoleApproverName = "Approver";
        private const string RoleTesterId = "testuser";
        private const string RoleTesterName = "testuser";
        public static readonly string RoleOrgAdminName = "orgadmin";
        public static readonly string RoleOrgApproverName = "orgapprover";
        public static readonly string RoleOrgEveryoneName = "orgeveryone";

        /// <summary>
        /// Every producer hands out these same objects rather than copies, so each seeding run adds
        /// the same instances to the context.
        /// </summary>
        public static RoleModel RoleAdmin = new(RoleAdminId, RoleAdminName, null)
        {
            IsBuiltin = true,
            AllowEditPermissions = false
        };

        public static RoleModel RoleEveryone = new(RoleEveryoneId, RoleEveryoneName, null)
        { 
            IsBuiltin = true,
            AllowEditPermissions = true
        };

        public static RoleModel RoleApprover = new(RoleApproverId, RoleApproverName, null)
        {
            IsBuiltin = true,
            AllowEditPermissions = true
        };

        public static RoleModel RoleTester = new(RoleTesterId, RoleTesterName, null)
        {
            IsBuiltin = false,
            AllowEditPermissions = true
        };
    }
}
