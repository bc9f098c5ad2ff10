using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of customize_properties; columns as the model snapshot lists them.
    /// </summary>
    public class CustomizePropertyModel : BaseStorageModel<CustomizePropertyBizModel>
    {
        public CustomizePropertyModel()
        {
            Id = Guid.NewGuid().ToString();
            AvailableValues = new List<CustomizePropertyAvailableValueModel>();
        }

        [Key] public string Id { get; set; }

        public bool AllowUserEdit { get; set; }

        public bool Multivalued { get; set; }

        public string Name { get; set; }

        public bool ShowInList { get; set; }

        public bool ShowInProfile { get; set; }

        public ICollection<CustomizePropertyAvailableValueModel> AvailableValues { get; set; }

        public ICollection<UserPropertyModel> UserProperties { get; set; }

        /// <inheritdoc />
        public override CustomizePropertyBizModel ToBizModel()
        {
            return new CustomizePropertyBizModel
            {
                Id = Id,
                Name = Name,
                AllowUserEdit = AllowUserEdit,
                Multivalued = Multivalued,
                ShowInList = ShowInList,
                ShowInProfile = ShowInProfile,
                AvailableValues = AvailableValues?.Select(v => v.Value).ToList() ?? new List<string>()
            };
        }
    }
}
