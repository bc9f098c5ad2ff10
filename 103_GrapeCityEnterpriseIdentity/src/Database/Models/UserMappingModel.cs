/*
 * Maps an external user, whose id is the key, to an inner user. UserMappingDetail flattens a
 * mapping and both users' details into one plain object.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class UserMappingModel : BaseStorageModel<UserMappingDetail>
    {
        public UserMappingModel()
        {
        }

        public UserMappingModel(string externalUserId, string innerUserId)
        {
            ExternalUserId = externalUserId;
            InnerUserId = innerUserId;
        }

        [Key]
        [ForeignKey(nameof(ExternalUser))]
        public string ExternalUserId { get; set; }

        [ForeignKey(nameof(InnerUser))]
        public string InnerUserId { get; set; }

        [NotMapped]
        public ExternalUserModel ExternalUser { get; set; }

        [NotMapped]
        public UserModel InnerUser { get; set; }

        /// <summary>
        /// Id repeats the key. ExternalUserId in the detail comes from the loaded ExternalUser
        /// rather than from the key. The external fields use null-conditional access, so they come
        /// back null when ExternalUser is not set. InnerUserName is read directly from InnerUser,
        /// so InnerUser must be set before this is called.
        /// </summary>
        public override UserMappingDetail ToBizModel()
        {
            return new UserMappingDetail
            {
                Id = ExternalUserId,
                ExternalUserId = ExternalUser?.ExternalUserId,
                ExternalUserName = ExternalUser?.ExternalUserName,
                ExternalUserEmail = ExternalUser?.ExternalUserEmail,
                ExternalUserMobile = ExternalUser?.ExternalUserMobile,
                InnerUserId = InnerUserId,
                InnerUserName = InnerUser.Username
            };
        }
    }

    public class UserMappingDetail
    {
        public string Id { get; set; }
        public string ExternalUserId { get; set; }
        public string ExternalUserName { get; set; }
        public string ExternalUserEmail { get; set; }
        public string ExternalUserMobile { get; set; }
        public string InnerUserId { get; set; }
        public string InnerUserName { get; set; }
    }
}
