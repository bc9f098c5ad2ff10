using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of external_users; columns as the model snapshot lists them.
    /// </summary>
    public class ExternalUserModel : BaseStorageModel<ExternalUserBizModel>
    {
        public ExternalUserModel()
        {
            Id = Guid.NewGuid().ToString();
            ExternalAttrs = new List<ExternalUserAttributeModel>();
        }

        /// <summary>
        /// A user reported by an external provider.
        /// </summary>
        public ExternalUserModel(IExternalUser user) : this()
        {
            ExternalProvider = user.ExternalProvider;
            ExternalUserId = user.ExternalUserId;
            ExternalUserName = user.ExternalUserName;
            ExternalUserEmail = user.ExternalUserEmail;
            ExternalUserMobile = user.ExternalUserMobile;
        }

        [Key] public string Id { get; set; }

        [Required] public string ExternalProvider { get; set; }

        public string ExternalUserEmail { get; set; }

        [Required] public string ExternalUserId { get; set; }

        public string ExternalUserMobile { get; set; }

        [Required] public string ExternalUserName { get; set; }

        public ICollection<ExternalUserAttributeModel> ExternalAttrs { get; set; }

        /// <inheritdoc />
        public override ExternalUserBizModel ToBizModel()
        {
            return new ExternalUserBizModel
            {
                Id = Id,
                ExternalProvider = ExternalProvider,
                ExternalUserId = ExternalUserId,
                ExternalUserName = ExternalUserName,
                ExternalUserEmail = ExternalUserEmail,
                ExternalUserMobile = ExternalUserMobile,
                Attributes = ExternalAttrs?.ToDictionary(a => a.Name, a => a.Value) ?? new Dictionary<string, string>()
            };
        }
    }
}
