using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of custom_property_values; columns as the model snapshot lists them.
    /// </summary>
    [Table("custom_property_values")]
    public class CustomizePropertyAvailableValueModel : BaseStorageModel<CustomizePropertyAvailableValueModel>
    {
        public CustomizePropertyAvailableValueModel()
        {
        }

        public CustomizePropertyAvailableValueModel(string customizePropertyId, string value)
        {
            CustomizePropertyId = customizePropertyId;
            Value = value;
        }

        public string CustomizePropertyId { get; set; }

        public string Value { get; set; }

        public CustomizePropertyModel CustomizeProperty { get; set; }

        /// <inheritdoc />
        public override CustomizePropertyAvailableValueModel ToBizModel()
        {
            return this;
        }
    }
}
