using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of identity_resource_claims; columns as the model snapshot lists them.
    /// </summary>
    public class IdentityResourceClaimModel : BaseStorageModel<IdentityResourceClaimModel>
    {
        public IdentityResourceClaimModel()
        {
        }

        public IdentityResourceClaimModel(string identityResourceName, string type)
        {
            IdentityResourceName = identityResourceName;
            Type = type;
        }

        public string IdentityResourceName { get; set; }

        public string Type { get; set; }

        public IdentityResourceModel IdentityResource { get; set; }

        /// <inheritdoc />
        public override IdentityResourceClaimModel ToBizModel()
        {
            return this;
        }
    }
}
