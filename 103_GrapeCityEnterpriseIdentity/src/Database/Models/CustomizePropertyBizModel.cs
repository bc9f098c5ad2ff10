using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Business form of a custom user property; the available values as plain strings.
    /// </summary>
    public class CustomizePropertyBizModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public bool? AllowUserEdit { get; set; }

        public bool? Multivalued { get; set; }

        public bool? ShowInList { get; set; }

        public bool? ShowInProfile { get; set; }

        public IEnumerable<string> AvailableValues { get; set; }

        /// <summary>
        /// The stored form; a new property gets a new id.
        /// </summary>
        public CustomizePropertyModel ToCustomizePropertyModel()
        {
            var model = new CustomizePropertyModel
            {
                Name = Name,
                AllowUserEdit = AllowUserEdit ?? false,
                Multivalued = Multivalued ?? false,
                ShowInList = ShowInList ?? false,
                ShowInProfile = ShowInProfile ?? false
            };
            if (!string.IsNullOrEmpty(Id))
            {
                model.Id = Id;
            }

            model.AvailableValues = (AvailableValues ?? Enumerable.Empty<string>())
                .Where(v => !string.IsNullOrEmpty(v))
                .Distinct()
                .Select(v => new CustomizePropertyAvailableValueModel(model.Id, v))
                .ToList();
            return model;
        }
    }
}
