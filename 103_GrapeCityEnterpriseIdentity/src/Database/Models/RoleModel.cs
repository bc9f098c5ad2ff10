using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of roles; columns as the model snapshot lists them.
    /// </summary>
    public class RoleModel : BaseStorageModel<RoleBizModel>
    {
        public RoleModel()
        {
            Id = Guid.NewGuid().ToString();
            CreateTime = DateTime.UtcNow;
            AllowEditPermissions = true;
            Permissions = new List<RolePermissionModel>();
            UserRoles = new List<UserRoleModel>();
        }

        public RoleModel(string name) : this()
        {
            Name = name;
        }

        public RoleModel(string name, string tenantId) : this(name)
        {
            TenantId = tenantId;
        }

        public RoleModel(string id, string name, string tenantId) : this(name, tenantId)
        {
            Id = id;
        }

        [Key] public string Id { get; set; }

        public bool AllowEditPermissions { get; set; }

        public DateTime CreateTime { get; set; }

        public string CreatorId { get; set; }

        public bool IsBuiltin { get; set; }

        public string Name { get; set; }

        public string TenantId { get; set; }

        public TenantModel Tenant { get; set; }

        public ICollection<RolePermissionModel> Permissions { get; set; }

        public ICollection<UserRoleModel> UserRoles { get; set; }

        /// <inheritdoc />
        public override RoleBizModel ToBizModel()
        {
            return new RoleBizModel
            {
                Id = Id,
                Name = Name,
                TenantId = TenantId,
                IsBuiltin = IsBuiltin,
                AllowEditPermissions = AllowEditPermissions,
                CreatorId = CreatorId,
                CreateTime = CreateTime,
                Permissions = Permissions?.Select(p => p.PermissionName).ToList() ?? new List<string>(),
                Members = UserRoles?.Select(ur => ur.UserId).ToList() ?? new List<string>()
            };
        }

        /// <summary>
        /// The business model with the given member ids.
        /// </summary>
        public RoleBizModel ToBizModel(IEnumerable<string> members)
        {
            var model = ToBizModel();
            model.Members = members?.ToList() ?? new List<string>();
            return model;
        }
    }
}
