using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Models
{
    /// <summary>
    /// A role a host plug-in asks for, with the users it is given to on registration.
    /// </summary>
    public class CustomRole
    {
        public CustomRole()
        {
        }

        /// <summary>
        /// A copy with the name trimmed.
        /// </summary>
        public CustomRole(CustomRole role)
        {
            Name = role.Name?.Trim();
            Category = role.Category;
            Order = role.Order;
            Actions = role.Actions;
        }

        /// <summary>
        /// The role as a custom permission of its category (module "custom").
        /// </summary>
        public Database.Models.PermissionModel AsPermission()
        {
            return new Database.Models.PermissionModel(Name, Order, "custom", Category, Name)
            {
                IsCustomPermission = true
            };
        }

        public string Name { get; set; }

        public string Category { get; set; }

        public int Order { get; set; }

        public KeyValuePair<CustomRoleActions, IEnumerable<string>> Actions { get; set; }
    }
}
