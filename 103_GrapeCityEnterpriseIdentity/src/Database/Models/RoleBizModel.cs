using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Business form of a role: its permission names and the ids of its members.
    /// </summary>
    public class RoleBizModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string TenantId { get; set; }

        public bool IsBuiltin { get; set; }

        public bool AllowEditPermissions { get; set; }

        public string CreatorId { get; set; }

        public DateTime CreateTime { get; set; }

        public IEnumerable<string> Permissions { get; set; }

        public List<string> Members { get; set; }
    }
}
