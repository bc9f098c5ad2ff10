using System.Collections.Generic;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// A group with its sub-groups.
    /// </summary>
    public class GroupTreeNode
    {
        public GroupTreeNode(string id, string name, GroupTreeNode parent = null)
        {
            Id = id;
            Name = name;
            Parent = parent;
        }

        public string Id { get; set; }

        public string Name { get; set; }

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public GroupTreeNode Parent { get; }

        public List<GroupTreeNode> Children { get; } = new List<GroupTreeNode>();
    }
}
