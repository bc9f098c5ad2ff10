using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of permissions; columns as the model snapshot lists them.
    /// </summary>
    public class PermissionModel : BaseStorageModel<PermissionModel>
    {
        public PermissionModel()
        {
            Enabled = true;
        }

        public PermissionModel(string name, int order, string module, string category, string description) : this()
        {
            Name = name;
            Order = order;
            Module = module;
            Category = category;
            Description = description;
        }

        [Key] public string Name { get; set; }

        public string Category { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; }

        public bool IsCustomPermission { get; set; }

        public string Module { get; set; }

        public int Order { get; set; }

        /// <inheritdoc />
        public override PermissionModel ToBizModel()
        {
            return this;
        }
    }
}
