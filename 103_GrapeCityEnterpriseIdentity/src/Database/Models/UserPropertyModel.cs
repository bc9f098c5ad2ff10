using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of user_properties; columns as the model snapshot lists them.
    /// </summary>
    public class UserPropertyModel : BaseStorageModel<UserPropertyModel>
    {
        public UserPropertyModel()
        {
            Id = Guid.NewGuid().ToString();
        }

        public UserPropertyModel(string userId, string propertyId, string propertyValue) : this()
        {
            UserId = userId;
            PropertyId = propertyId;
            PropertyValue = propertyValue;
        }

        [Key] public string Id { get; set; }

        [Required] public string PropertyId { get; set; }

        public string PropertyValue { get; set; }

        [Required] public string UserId { get; set; }

        public CustomizePropertyModel Property { get; set; }

        public UserModel User { get; set; }

        /// <inheritdoc />
        public override UserPropertyModel ToBizModel()
        {
            return this;
        }
    }
}
