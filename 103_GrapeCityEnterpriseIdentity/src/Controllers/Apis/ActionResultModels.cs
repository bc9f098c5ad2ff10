/*
 * Request-body shapes for API actions: lists of user ids or permission names, an integer offset
 * for moving a tenant, and tenant settings as a single string or a string-to-string map.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Controllers.Apis
{
    public class UserListModel
    {
        public List<string> UserIds { get; set; } = default!;
    }

    public class PermissionListModel
    {
        public List<string> Permissions { get; set; } = default!;
    }

    public class MoveTenantModel
    {
        public int Offset { get; set; }
    }

    public class UpdateTenantPluginSettingsModel
    {
        public Dictionary<string, string> Settings { get; set; } = default!;
    }

    public class UpdateTenantSettingModel
    {
        public string Setting { get; set; } = default!;
    }
}
