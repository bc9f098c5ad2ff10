/*
 * Records which tenant a user uses by default, with the user identified by both user id and
 * provider. TenantId is not marked required, and ToBizModel returns the instance itself.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class UserDefaultTenantModel : BaseStorageModel<UserDefaultTenantModel>
    {
        [Required]
        public string UserId { get; set; }

        [Required]
        public string UserProvider { get; set; }

        public string TenantId { get; set; }

        /// <summary>
        /// When no provider is passed, "local" is stored as UserProvider.
        /// </summary>
        public UserDefaultTenantModel(string userId, string tenantId, string userProvider = "local")
        {
            UserId = userId;
            TenantId = tenantId;
            UserProvider = userProvider;
        }

        public override UserDefaultTenantModel ToBizModel()
        {
            return this;
        }
    }
}
