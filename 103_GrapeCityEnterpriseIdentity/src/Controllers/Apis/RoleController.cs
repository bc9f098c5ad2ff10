/*
 * Request body models for role operations: creating, renaming, changing members and permissions,
 * and choosing what a role lookup returns.
 */
using GrapeCity.Enterprise.Identity.Models;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    public class NewRoleModel
    {
        public string Name { get; set; }
    }

    public class RoleUsersUpdateModel
    {
        public IEnumerable<string> UserIds { get; set; }
    }

    public class RenameRoleModel
    {
        public string NewName { get; set; }
    }

    public class RolePermissionsUpdateModel
    {
        public IEnumerable<string> Permissions { get; set; }
    }

    public class GetRoleInfoModel
    {
        public bool IncludeMembers { get; set; }
        /// <summary>
        /// If a client leaves both flags out, it gets permissions but no members.
        /// </summary>
        public bool IncludePermissions { get; set; } = true;
        /// <summary>
        /// Stays null when the request does not supply a search type.
        /// </summary>
        public SearchType? SearchType { get; set; }
    }
}
