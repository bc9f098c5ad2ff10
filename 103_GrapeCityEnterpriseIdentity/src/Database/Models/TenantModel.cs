/*
 * Holds a tenant row with its name, parent link, path, order, enabled flag and creation time. It
 * also carries collections of the tenant's property values, user links, roles, settings and
 * property restrictions. ToBizModel copies only the scalar fields into a TenantBizModel and leaves
 * its Props null, because no property values are passed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class TenantModel : BaseStorageModel<TenantBizModel>
    {
        public string Id { get; set; }

        [Required]
        public string Name { get; set; }

        public string Description { get; set; }

        [ForeignKey(nameof(ParentTenant))]
        public string ParentTenantId { get; set; }

        public string Path { get; set; }

        public int Order { get; set; }

        [NotMapped]
        public TenantModel ParentTenant { get; set; }

        public bool Enabled { get; set; } = true;

        public DateTime CreateTime { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// The first three constructors chain to this one, which assigns a fresh GUID string as Id.
        /// The initializers already set Enabled and CreateTime, so those two are set again here
        /// with the same defaults.
        /// </summary>
        public TenantModel()
        {
            Id = Guid.NewGuid().ToString();
            Enabled = true;
            CreateTime = DateTime.UtcNow;
        }

        public TenantModel(string name, string description = null) : this()
        {
            Name = name;
            Description = description;
        }

        public TenantModel(string parentId, string name, string description = null) : this()
        {
            Name = name;
            ParentTenantId = parentId;
            Description = description;
            CreateTime = DateTime.UtcNow;
        }

        /// <summary>
        /// This constructor does not chain to the parameterless one. Id is exactly the given id,
        /// which may be null, and no GUID is generated.
        /// </summary>
        public TenantModel(string id, string parentId, string name, string description = null)
        {
            Enabled = true;
            CreateTime = DateTime.UtcNow;

            Id = id;
            ParentTenantId = parentId;
            Name = name;
            Description = description;
        }

        public ICollection<TenantPropValueModel> TenantPropValues { get; set; }

        public ICollection<UserTenantModel> UserTenants { get; set; }

        public ICollection<RoleModel> TenantRoles { get; set; }

        public ICollection<TenantSettingModel> TenantSettings { get; set; }

        public ICollection<TenantPropRestrictionModel> TenantPropRestrictions { get; set; }

        public override TenantBizModel ToBizModel()
        {
            return new TenantBizModel(this);
        }
    }
}
