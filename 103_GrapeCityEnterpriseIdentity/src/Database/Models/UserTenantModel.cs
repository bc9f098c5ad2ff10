using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of user_tenants; columns as the model snapshot lists them.
    /// </summary>
    public class UserTenantModel : BaseStorageModel<UserTenantModel>
    {
        public UserTenantModel()
        {
        }

        public UserTenantModel(string userId, string tenantId)
        {
            UserId = userId;
            TenantId = tenantId;
        }

        public string TenantId { get; set; }

        public string UserId { get; set; }

        public TenantModel Tenant { get; set; }

        public UserModel User { get; set; }

        /// <inheritdoc />
        public override UserTenantModel ToBizModel()
        {
            return this;
        }
    }
}
