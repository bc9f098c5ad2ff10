using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of external_user_organizations; columns as the model snapshot lists them.
    /// </summary>
    public class ExternalUserOrganizationModel : BaseStorageModel<ExternalUserOrganizationModel>
    {
        public string ExternalUserId { get; set; }

        public string ExternalUserProvider { get; set; }

        public string ExternalUserOrganization { get; set; }

        public DateTime CreationTime { get; set; }

        /// <inheritdoc />
        public override ExternalUserOrganizationModel ToBizModel()
        {
            return this;
        }
    }
}
