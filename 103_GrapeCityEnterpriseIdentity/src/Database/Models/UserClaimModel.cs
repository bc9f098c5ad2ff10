/*
 * Holds one named claim value for a user, linked by UserId. It does not derive from
 * BaseStorageModel and has no ToBizModel, unlike most rows here.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class UserClaimModel
    {
        public UserClaimModel()
        {
        }

        public UserClaimModel(string userId, string name, string value)
        {
            UserId = userId;
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }

        [ForeignKey(nameof(User))]
        public string UserId { get; set; }

        [NotMapped]
        public UserModel User { get; set; }
    }
}
