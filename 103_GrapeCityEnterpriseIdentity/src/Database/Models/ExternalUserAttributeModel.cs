using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of external_user_attributes; columns as the model snapshot lists them.
    /// </summary>
    public class ExternalUserAttributeModel : BaseStorageModel<ExternalUserAttributeModel>
    {
        public ExternalUserAttributeModel()
        {
        }

        public ExternalUserAttributeModel(string externalUserId, string name, string value)
        {
            ExternalUserId = externalUserId;
            Name = name;
            Value = value;
        }

        public string ExternalUserId { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public ExternalUserModel ExternalUser { get; set; }

        /// <inheritdoc />
        public override ExternalUserAttributeModel ToBizModel()
        {
            return this;
        }
    }
}
