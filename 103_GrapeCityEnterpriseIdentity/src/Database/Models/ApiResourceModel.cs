using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using IdentityServer4.Models;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Stored row of api_resources; columns as the model snapshot lists them.
    /// </summary>
    public class ApiResourceModel : BaseStorageModel<ApiResourceBizModel>
    {
        public ApiResourceModel()
        {
            Enabled = true;
            UserClaims = new List<ApiResourceClaimModel>();
            ApiSecrets = new List<ApiSecretModel>();
            ApiResourceScopes = new List<ApiResourceScopeModel>();
        }

        public ApiResourceModel(string name, string displayName, string description = null) : this()
        {
            Name = name;
            DisplayName = displayName;
            Description = description;
        }

        [Key] public string Name { get; set; }

        public string Description { get; set; }

        public string DisplayName { get; set; }

        public bool Enabled { get; set; }

        public bool Required { get; set; }

        public ICollection<ApiResourceClaimModel> UserClaims { get; set; }

        public ICollection<ApiResourceScopeModel> ApiResourceScopes { get; set; }

        public ICollection<ApiSecretModel> ApiSecrets { get; set; }

        /// <inheritdoc />
        public override ApiResourceBizModel ToBizModel()
        {
            return new ApiResourceBizModel
            {
                Name = Name,
                DisplayName = DisplayName,
                Description = Description,
                Enabled = Enabled,
                Required = Required,
                Scopes = ApiResourceScopes?.Select(s => s.ApiScopeName).ToArray() ?? new string[0],
                ApiSecrets = ApiSecrets?.Select(s => s.Value).ToArray() ?? new string[0],
                UserClaims = UserClaims?.Select(c => c.Type).ToArray() ?? new string[0]
            };
        }

        /// <summary>
        /// The token server's form of this API with the named scopes.
        /// </summary>
        public ApiResource ToIdentity4ApiResource(IEnumerable<string> scopeNames)
        {
            var resource = ToIdentity4ApiResource();
            resource.Scopes = scopeNames?.Select(n => new Scope(n)).ToList() ?? new List<Scope>();
            return resource;
        }

        /// <summary>
        /// The token server's form of this API: its scopes (with their claims) and secrets (compared by
        /// their SHA-256 hash). The scope rows must be loaded with their API scopes.
        /// </summary>
        public ApiResource ToIdentity4ApiResource()
        {
            return new ApiResource
            {
                Name = Name,
                DisplayName = DisplayName,
                UserClaims = UserClaims?.Select(c => c.Type).ToList() ?? new List<string>(),
                Description = Description,
                Enabled = Enabled,
                ApiSecrets = ApiSecrets?.Where(s => !string.IsNullOrEmpty(s.Value))
                    .Select(s => new Secret(s.Value.Sha256(), s.Description, s.Expiration)).ToList() ?? new List<Secret>(),
                Scopes = ApiResourceScopes?.Where(s => s.ApiScope != null)
                    .Select(s => s.ApiScope.ToIdentity4Scope()).ToList() ?? new List<Scope>()
            };
        }
    }
}
