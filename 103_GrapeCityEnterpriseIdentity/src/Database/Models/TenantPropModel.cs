/*
 * Describes tenant properties in three row types. The first is the property definition, with its
 * value type and its required and multivalued flags. The second is one value of a property for one
 * tenant, linked by tenant and property ids. The third is a per-tenant restriction on whether
 * sub-tenants may edit or view a property. Definitions and values get a new GUID string as Id when
 * constructed, while a restriction has no Id property. Each ToBizModel returns the instance
 * itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class TenantPropModel : BaseStorageModel<TenantPropModel>
    {
        public string Id { get; set; }

        [Required]
        public string Name { get; set; }

        public string Description { get; set; }

        public bool Required { get; set; }

        public TenantPropValueType ValueType { get; set; }

        public bool Multivalued { get; set; }

        public ICollection<TenantPropValueModel> TenantPropValues { get; set; }

        public ICollection<TenantPropRestrictionModel> TenantpropRestrictions { get; set; }

        /// <summary>
        /// The defaults describe an optional, single-valued text property.
        /// </summary>
        public TenantPropModel()
        {
            Id = Guid.NewGuid().ToString();
            Required = false;
            ValueType = TenantPropValueType.Text;
            Multivalued = false;
        }

        /// <summary>
        /// It chains here only to get the Id, then overwrites every default with the arguments. The
        /// argument defaults match the parameterless constructor's defaults.
        /// </summary>
        public TenantPropModel(string name, TenantPropValueType valueType = TenantPropValueType.Text, bool required = false, bool multivalued = false, string description = null) : this()
        {
            Name = name;
            ValueType = valueType;
            Required = required;
            Multivalued = multivalued;
            Description = description;
        }

        public override TenantPropModel ToBizModel()
        {
            return this;
        }
    }

    public class TenantPropValueModel : BaseStorageModel<TenantPropValueModel>
    {
        public string Id { get; set; }

        [Required]
        [ForeignKey(nameof(Tenant))]
        public string TenantId { get; set; }

        [Required]
        [ForeignKey(nameof(TenantProp))]
        public string TenantPropId { get; set; }

        public string Value { get; set; }

        public TenantPropValueModel()
        {
            Id = Guid.NewGuid().ToString();
        }

        public TenantPropValueModel(string tenantId, string tenantPropId, string value) : this()
        {
            TenantId = tenantId;
            TenantPropId = tenantPropId;
            Value = value;
        }

        [NotMapped]
        public TenantModel Tenant { get; set; }

        [NotMapped]
        public TenantPropModel TenantProp { get; set; }

        public override TenantPropValueModel ToBizModel()
        {
            return this;
        }
    }

    public class TenantPropRestrictionModel : BaseStorageModel<TenantPropRestrictionModel>
    {
        [Required]
        [ForeignKey(nameof(Tenant))]
        public string TenantId { get; set; }

        [Required]
        [ForeignKey(nameof(TenantProp))]
        public string TenantPropId { get; set; }

        [NotMapped]
        public TenantModel Tenant { get; set; }

        [NotMapped]
        public TenantPropModel TenantProp { get; set; }

        /// <summary>
        /// Both flags are set to true by the initializers and again in the parameterless
        /// constructor, so a new restriction allows sub-tenant editing and viewing unless told
        /// otherwise.
        /// </summary>
        public bool AllowSubTenantEditing { get; set; } = true;

        public bool AllowSubTenantViewing { get; set; } = true;

        public TenantPropRestrictionModel()
        {
            AllowSubTenantEditing = true;
            AllowSubTenantViewing = true;
        }

        /// <summary>
        /// This constructor does not chain to the parameterless one. It sets both flags from its
        /// arguments itself, and those arguments also default to true.
        /// </summary>
        public TenantPropRestrictionModel(string tenantId, string propId, bool allowSubTenantEditing = true, bool allowSubTenantViewing = true)
        {
            TenantId = tenantId;
            TenantPropId = propId;
            AllowSubTenantEditing = allowSubTenantEditing;
            AllowSubTenantViewing = allowSubTenantViewing;
        }

        public override TenantPropRestrictionModel ToBizModel()
        {
            return this;
        }
    }
}
