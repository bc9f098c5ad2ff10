using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Business form of an identity resource; its claims as plain claim types.
    /// </summary>
    public class IdentityResourceBizModel
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Required { get; set; }

        public bool Emphasize { get; set; }

        public bool ShowInDiscoveryDocument { get; set; } = true;

        public IEnumerable<string> UserClaims { get; set; }

        public IdentityResourceModel ToIdentityResourceModel()
        {
            return new IdentityResourceModel(Name, DisplayName, Description)
            {
                Enabled = Enabled,
                Required = Required,
                Emphasize = Emphasize,
                ShowInDiscoveryDocument = ShowInDiscoveryDocument,
                UserClaims = (UserClaims ?? Enumerable.Empty<string>()).Distinct()
                    .Select(c => new IdentityResourceClaimModel(Name, c)).ToList()
            };
        }
    }
}
