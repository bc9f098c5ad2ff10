using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of user_roles; columns as the model snapshot lists them.
    /// </summary>
    public class UserRoleModel : BaseStorageModel<UserRoleModel>
    {
        public UserRoleModel()
        {
        }

        public UserRoleModel(string userId, string roleId)
        {
            UserId = userId;
            RoleId = roleId;
        }

        public string UserId { get; set; }

        public string RoleId { get; set; }

        public RoleModel Role { get; set; }

        public UserModel User { get; set; }

        /// <inheritdoc />
        public override UserRoleModel ToBizModel()
        {
            return this;
        }
    }
}
