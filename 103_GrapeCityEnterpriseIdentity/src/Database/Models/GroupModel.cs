using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of groups; columns as the model snapshot lists them.
    /// </summary>
    public class GroupModel : BaseStorageModel<GroupModel>
    {
        public GroupModel()
        {
            Id = Guid.NewGuid().ToString();
            CreationTime = DateTime.UtcNow;
        }

        public GroupModel(string name, string parentGroupId, string creatorId) : this()
        {
            Name = name;
            ParentGroupId = parentGroupId;
            CreatorId = creatorId;
        }

        [Key] public string Id { get; set; }

        public DateTime CreationTime { get; set; }

        public string CreatorId { get; set; }

        public string Name { get; set; }

        public string ParentGroupId { get; set; }

        public string Path { get; set; }

        public ICollection<UserGroupModel> UserGroups { get; set; }

        /// <inheritdoc />
        public override GroupModel ToBizModel()
        {
            return this;
        }
    }
}
