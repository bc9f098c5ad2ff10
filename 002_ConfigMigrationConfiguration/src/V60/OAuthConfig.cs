/*
 * Describes one OAuth provider: client credentials, endpoints, callback, scopes, timeout, token
 * saving and claim mappings. Migration copies a V51 provider field by field and migrates its claim
 * mappings. Simplification copies the strings and drops default or empty values.
 * ExternalAuthentication drives both steps for each entry in its OAuth dictionary.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V60
{
    public class OAuthConfig : IConfigNode
    {
        /// <summary>
        /// Defaults compared in Simplize: a value equal to one of them is written as null.
        /// </summary>
        private const int DefaultRemoteAuthenticationTimeout = 900;
        private const bool DefaultSaveTokens = false;

        /// <summary>
        /// DisplayName
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// ClientId, 非空
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// ClientSecret, 非空
        /// </summary>
        public string ClientSecret { get; set; }

        /// <summary>
        /// AuthorizationEndpoint, 非空
        /// </summary>
        public string AuthorizationEndpoint { get; set; }

        /// <summary>
        /// TokenEndpoint, 非空
        /// </summary>
        public string TokenEndpoint { get; set; }

        /// <summary>
        /// UserInformationEndpoint, 非空
        /// </summary>
        public string UserInformationEndpoint { get; set; }

        /// <summary>
        /// CallbackPath
        /// </summary>
        public string CallbackPath { get; set; }

        /// <summary>
        /// Scopes
        /// </summary>
        public List<string> Scopes { get; set; } = new List<string>();

        /// <summary>
        /// RemoteAuthenticationTimeout
        /// </summary>
        [DefaultValue(DefaultRemoteAuthenticationTimeout)]
        public int? RemoteAuthenticationTimeout { get; set; } = DefaultRemoteAuthenticationTimeout;

        /// <summary>
        /// SaveTokens
        /// </summary>
        [DefaultValue(DefaultSaveTokens)]
        public bool? SaveTokens { get; set; } = DefaultSaveTokens;

        /// <summary>
        /// Claim字段映射字典
        /// </summary>
        public OAuthClaimMappings ClaimMappings { get; set; }

        public IConfigNode Simplize(IConfigNode root)
        {
            // Scopes loses null and empty entries (a null list stays null), a
            // RemoteAuthenticationTimeout of 900 and a SaveTokens of false become null, and claim
            // mappings are simplified only when present; e.g. a timeout of 1200 is kept.
            var node = new OAuthConfig()
            {
                DisplayName = DisplayName,
                ClientId = ClientId,
                ClientSecret = ClientSecret,
                AuthorizationEndpoint = AuthorizationEndpoint,
                TokenEndpoint = TokenEndpoint,
                UserInformationEndpoint = UserInformationEndpoint,
                CallbackPath = CallbackPath,
                Scopes = Scopes?.Where(s => !string.IsNullOrEmpty(s)).ToList(),
                RemoteAuthenticationTimeout = RemoteAuthenticationTimeout == DefaultRemoteAuthenticationTimeout
                    ? null
                    : RemoteAuthenticationTimeout,
                SaveTokens = SaveTokens == DefaultSaveTokens ? null : SaveTokens,
                ClaimMappings = ClaimMappings == null ? null : ClaimMappings.Simplize(root) as OAuthClaimMappings
            };
            return node;
        }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is Configuration.V51.OAuthConfig node)
            {
                DisplayName = node.DisplayName;
                ClientId = node.ClientId;
                ClientSecret = node.ClientSecret;
                AuthorizationEndpoint = node.AuthorizationEndpoint;
                TokenEndpoint = node.TokenEndpoint;
                UserInformationEndpoint = node.UserInformationEndpoint;
                CallbackPath = node.CallbackPath;
                // Assigns the V51 list itself, so both nodes share one Scopes list until Simplize
                // makes a filtered copy.
                Scopes = node.Scopes;
                RemoteAuthenticationTimeout = node.RemoteAuthenticationTimeout;
                SaveTokens = node.SaveTokens;
                // Migrated unconditionally; a null or non-V51 source gives null ClaimMappings,
                // since OAuthClaimMappings returns null for those.
                ClaimMappings =
                    new OAuthClaimMappings().MigrateFromPrevious(node.ClaimMappings, root) as OAuthClaimMappings;

                return this;
            }

            // Non-V51 input returns null; ExternalAuthentication does not call this for null
            // entries and stores null for them directly.
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            // Always true, so each provider is kept; filtering happens only inside Simplize.
            return true;
        }
    }
}
