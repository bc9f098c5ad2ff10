/*
 * Links one user to one group by their ids and has unmapped navigation properties for both.
 * ToBizModel returns the instance itself.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class UserGroupModel : BaseStorageModel<UserGroupModel>
    {
        public UserGroupModel()
        {
        }

        /// <summary>
        /// The group id comes first and the user id second, so swapping the two string arguments
        /// still compiles.
        /// </summary>
        public UserGroupModel(string groupId, string userId)
        {
            UserId = userId;
            GroupId = groupId;
        }

        [ForeignKey(nameof(Group))]
        public string GroupId { get; set; }

        [ForeignKey(nameof(User))]
        public string UserId { get; set; }

        [NotMapped]
        public GroupModel Group { get; set; }

        [NotMapped]
        public UserModel User { get; set; }

        public override UserGroupModel ToBizModel()
        {
            return this;
        }
    }
}
