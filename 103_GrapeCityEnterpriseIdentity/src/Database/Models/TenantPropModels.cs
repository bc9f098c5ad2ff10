/*
 * Carries a tenant property's definition together with one tenant's values and access flags, in a
 * form separate from the storage rows. The constructor copies the definition fields from a
 * TenantPropModel, takes the flags from its arguments and cleans the value list.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Identity.Extensions;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class TenantPropInfoModel
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public bool Required { get; set; }

        public TenantPropValueType ValueType { get; set; }

        public bool Multivalued { get; set; }
    }

    public class TenantPropValueBizModel : TenantPropInfoModel
    {
        public string Id { get; set; }

        public bool AllowSubTenantEditing { get; set; }

        public bool Editable { get; set; }

        public bool AllowSubTenantViewing { get; set; }

        public bool Viewable { get; set; }

        public List<string> Values { get; set; }

        /// <summary>
        /// Values starts as an empty list, so it is never null after construction, even when no
        /// values are passed.
        /// </summary>
        public TenantPropValueBizModel()
        {
            Values = new List<string>();
        }

        public TenantPropValueBizModel(TenantPropModel tenantProp, bool editable, bool allowSubTenantEditing, bool viewable, bool allowSubTenantViewing, IEnumerable<string> values = null) : this()
        {
            Id = tenantProp.Id;
            Name = tenantProp.Name;
            Description = tenantProp.Description;
            Required = tenantProp.Required;
            ValueType = tenantProp.ValueType;
            Multivalued = tenantProp.Multivalued;
            Editable = editable;
            AllowSubTenantEditing = allowSubTenantEditing;
            Viewable = viewable;
            AllowSubTenantViewing = allowSubTenantViewing;
            // Null and empty entries and duplicates are dropped, and duplicates are compared
            // case-sensitively. For example, ["x", "", "x", "X", null] becomes x and X. Null or
            // empty input keeps the empty list.
            if (!values.IsNullOrEmpty())
            {
                Values = values.Where(v=>!string.IsNullOrEmpty(v)).Distinct().ToList();
            }
        }
    }
}
