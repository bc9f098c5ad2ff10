/*
 * Storage form of an API scope, keyed by Name. It converts into an IdentityServer4 Scope and into
 * an ApiScopeBizModel. Both conversions copy the flags and reduce the ApiScopeClaimModel rows to
 * their Type strings. The constructors start with Required false, Emphasize false,
 * ShowInDiscoveryDocument true and an empty claim list.
 */
using IdentityServer4.Models;
using ApiScope = IdentityServer4.Models.Scope;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class ApiScopeModel : BaseStorageModel<ApiScopeBizModel>
    {
        public ApiScopeModel()
        {
            Required = false;
            Emphasize = false;
            ShowInDiscoveryDocument = true;
            UserClaims = new List<ApiScopeClaimModel>();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the flag defaults and the empty claim
        /// list are set before the names.
        /// </summary>
        public ApiScopeModel(string name, string displayName, string description = null) : this()
        {
            Name = name;
            DisplayName = displayName;
            Description = description;
        }

        /// <summary>
        /// A null UserClaims becomes an empty list here, so the returned Scope's list is never
        /// null. For example, claim rows with Type "email" and "name" become ["email", "name"].
        /// </summary>
        public ApiScope ToIdentity4Scope()
        {
            // 将API范围转换为IdentityServer4的数据结构
            return new ApiScope
            {
                Name = Name,
                DisplayName = DisplayName,
                Description = Description,
                Required = Required,
                Emphasize = Emphasize,
                ShowInDiscoveryDocument = ShowInDiscoveryDocument,
                UserClaims = UserClaims == null ? new List<string>() : UserClaims.Select(c => c.Type).ToList()
            };
        }

        [Key] public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public bool Required { get; set; }

        public bool Emphasize { get; set; }

        public bool ShowInDiscoveryDocument { get; set; } = true;

        /// <summary>
        /// Rows of claim types for this scope. A caller may set it to null, and both conversions
        /// allow for that.
        /// </summary>
        public ICollection<ApiScopeClaimModel> UserClaims { get; set; }

        /// <inheritdoc />
        public override ApiScopeBizModel ToBizModel()
        {
            // Unlike ToIdentity4Scope, the ?. operator leaves a null UserClaims as null here, so
            // users of the business model must handle a null list.
            var model = new ApiScopeBizModel(Name, DisplayName, Description)
            {
                Required = Required,
                Emphasize = Emphasize,
                ShowInDiscoveryDocument = ShowInDiscoveryDocument,
                UserClaims = UserClaims?.Select(c => c.Type).ToList()
            };
            return model;
        }

        /// <summary>
        /// Join rows to API resources. No constructor initializes this, so it is null until
        /// assigned.
        /// </summary>
        public ICollection<ApiResourceScopeModel> ApiResources { get; set; }
    }
}
