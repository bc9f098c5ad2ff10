/*
 * Maps a claim name to a property name under a string Id, and serves as its own business model.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class ClaimMappingModel : BaseStorageModel<ClaimMappingModel>
    {
        /// <summary>
        /// Generates a new GUID string in the hyphenated 36-character form as the Id and marks the
        /// mapping as not built in.
        /// </summary>
        public ClaimMappingModel()
        {
            Id = Guid.NewGuid().ToString();
            IsBuiltIn = false;
        }

        public ClaimMappingModel(string name, string prop, bool isBuiltIn = false)
        {
            Id = Guid.NewGuid().ToString();
            Name = name;
            PropName = prop;
            IsBuiltIn = isBuiltIn;
        }

        /// <summary>
        /// Uses the given Id as is instead of generating a GUID, so building the same mapping twice
        /// yields the same key.
        /// </summary>
        public ClaimMappingModel(string id, string name, string prop, bool isBuiltIn = false)
        {
            Id = id;
            Name = name;
            PropName = prop;
            IsBuiltIn = isBuiltIn;
        }

        public string Id { get; set; }

        /// <summary>
        /// Required marks Name and PropName as mandatory for data-annotation validation; the
        /// constructors do not check them.
        /// </summary>
        [Required] public string Name { get; set; }

        [Required] public string PropName { get; set; }

        public bool IsBuiltIn { get; set; }

        public override ClaimMappingModel ToBizModel()
        {
            return this;
        }
    }
}
