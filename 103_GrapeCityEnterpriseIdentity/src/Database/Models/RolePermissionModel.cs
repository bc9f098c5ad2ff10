using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of role_permissions; columns as the model snapshot lists them.
    /// </summary>
    public class RolePermissionModel : BaseStorageModel<RolePermissionModel>
    {
        public RolePermissionModel()
        {
        }

        public RolePermissionModel(string roleId, string permissionName)
        {
            RoleId = roleId;
            PermissionName = permissionName;
        }

        public string RoleId { get; set; }

        public string PermissionName { get; set; }

        public RoleModel Role { get; set; }

        /// <inheritdoc />
        public override RolePermissionModel ToBizModel()
        {
            return this;
        }
    }
}
