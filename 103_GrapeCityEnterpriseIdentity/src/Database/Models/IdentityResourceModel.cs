using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using IdentityServer4.Models;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of identity_resources; columns as the model snapshot lists them.
    /// </summary>
    public class IdentityResourceModel : BaseStorageModel<IdentityResourceBizModel>
    {
        public IdentityResourceModel()
        {
            Enabled = true;
            ShowInDiscoveryDocument = true;
            UserClaims = new List<IdentityResourceClaimModel>();
        }

        public IdentityResourceModel(string name, string displayName, string description = null) : this()
        {
            Name = name;
            DisplayName = displayName;
            Description = description;
        }

        [Key] public string Name { get; set; }

        public string Description { get; set; }

        public string DisplayName { get; set; }

        public bool Emphasize { get; set; }

        public bool Enabled { get; set; }

        public bool Required { get; set; }

        public bool ShowInDiscoveryDocument { get; set; }

        public ICollection<IdentityResourceClaimModel> UserClaims { get; set; }

        /// <inheritdoc />
        public override IdentityResourceBizModel ToBizModel()
        {
            return new IdentityResourceBizModel
            {
                Name = Name,
                DisplayName = DisplayName,
                Description = Description,
                Enabled = Enabled,
                Required = Required,
                Emphasize = Emphasize,
                ShowInDiscoveryDocument = ShowInDiscoveryDocument,
                UserClaims = UserClaims?.Select(c => c.Type).ToList() ?? new List<string>()
            };
        }

        /// <summary>
        /// The token server's form of this identity resource.
        /// </summary>
        public IdentityResource ToIdentity4IdentityResource()
        {
            return new IdentityResource
            {
                Name = Name,
                DisplayName = DisplayName,
                UserClaims = UserClaims?.Select(c => c.Type).ToList() ?? new List<string>(),
                Description = Description,
                Enabled = Enabled,
                Required = Required,
                Emphasize = Emphasize,
                ShowInDiscoveryDocument = ShowInDiscoveryDocument
            };
        }
    }
}
