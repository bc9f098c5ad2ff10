/*
 * Stores a user's avatar image bytes and last modification time, keyed by the user id alone, so
 * each user has at most one avatar row. The only constructor needs all three values, and
 * ToBizModel returns the instance itself.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class UserAvatarModel : BaseStorageModel<UserAvatarModel>
    {
        [Key]
        [ForeignKey(nameof(User))]
        public string UserId { get; set; }

        public byte[] Image { get; set; }

        public DateTime LastModified { get; set; }

        public UserAvatarModel(string userId, byte[] image, DateTime lastModified)
        {
            UserId = userId;
            Image = image;
            LastModified = lastModified;
        }

        [NotMapped]
        public UserModel User { get; set; }

        public override UserAvatarModel ToBizModel()
        {
            return this;
        }
    }
}
