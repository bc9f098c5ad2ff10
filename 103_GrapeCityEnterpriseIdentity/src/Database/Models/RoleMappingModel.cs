using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of role_mappings; columns as the model snapshot lists them.
    /// </summary>
    public class RoleMappingModel : BaseStorageModel<RoleMappingModel>
    {
        public RoleMappingModel()
        {
        }

        public RoleMappingModel(string innerRoleId, string externalRole)
        {
            InnerRoleId = innerRoleId;
            ExternalRole = externalRole;
        }

        public string InnerRoleId { get; set; }

        public string ExternalRole { get; set; }

        [ForeignKey(nameof(InnerRoleId))]
        public RoleModel InnerRole { get; set; }

        /// <inheritdoc />
        public override RoleMappingModel ToBizModel()
        {
            return this;
        }
    }
}
