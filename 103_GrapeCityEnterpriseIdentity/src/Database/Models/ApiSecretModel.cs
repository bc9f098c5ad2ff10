/*
 * Stores one secret of an API resource as a plain value with metadata. Type defaults to the
 * shared-secret type and Created to the current UTC time. It turns into an IdentityServer4 Secret
 * whose value is hashed.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using IdentityServer4;
using IdentityServer4.Models;

namespace GrapeCity.Enterprise.Identity.Database.Models
{
    public class ApiSecretModel
    {
        public ApiSecretModel()
        {
        }

        public ApiSecretModel(string value)
        {
            Value = value;
        }

        /// <summary>
        /// With only one string argument, C# overload resolution prefers the one-parameter
        /// constructor, so this one runs only when an expiration is passed.
        /// </summary>
        public ApiSecretModel(string value, DateTime? expiration = null) : this(value)
        {
            Expiration = expiration;
        }

        /// <summary>
        /// Chains through the value-and-expiration constructor, then sets the owning resource name.
        /// </summary>
        public ApiSecretModel(string apiResourceName, string value, DateTime? expiration = null) : this(value,
            expiration)
        {
            ApiResourceName = apiResourceName;
        }

        public string Description { get; set; }

        public string Value { get; set; }

        public string Type { get; set; } = IdentityServerConstants.SecretTypes.SharedSecret;

        public DateTime Created { get; set; } = DateTime.UtcNow;

        public DateTime? Expiration { get; set; }

        [ForeignKey("ApiResource")] public string ApiResourceName { get; set; }

        [NotMapped] public ApiResourceModel ApiResource { get; set; }

        public Secret ToIdentity4Secret()
        {
            // Hashes Value with SHA-256 on each call, so the stored Value is the unhashed text.
            // Description and Expiration pass through unchanged.
            return new Secret(Value.Sha256(), Description, Expiration);
        }
    }
}
