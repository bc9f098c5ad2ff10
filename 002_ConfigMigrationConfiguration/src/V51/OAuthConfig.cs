/*
 * Settings for one OAuth provider: endpoints, client credentials, scopes, the remote
 * authentication timeout, token saving and claim mappings. Simplize keeps every string setting and
 * drops only default or empty values, MigrateFromPrevious copies the V50 provider field by field,
 * and NeedSerialize always reports true, so a provider is never dropped on its own.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V51
{
    public class OAuthConfig : IConfigNode
    {
        /// <summary>
        /// Default timeout of 900, left out on save when unchanged.
        /// </summary>
        private const int DefaultRemoteAuthenticationTimeout = 900;
        private const bool DefaultSaveTokens = false;
        public string DisplayName { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string AuthorizationEndpoint { get; set; }
        public string TokenEndpoint { get; set; }
        public string UserInformationEndpoint { get; set; }
        public string CallbackPath { get; set; }
        public List<string> Scopes { get; set; } = new List<string>();
        [DefaultValue(DefaultRemoteAuthenticationTimeout)]
        public int? RemoteAuthenticationTimeout { get; set; } = DefaultRemoteAuthenticationTimeout;

        [DefaultValue(DefaultSaveTokens)]
        public bool? SaveTokens { get; set; } = DefaultSaveTokens;

        public OAuthClaimMappings ClaimMappings { get; set; }

        /// <summary>
        /// Builds a trimmed copy: empty scope entries are removed, the timeout becomes null when it
        /// is 900, and SaveTokens becomes null when it is unset or false.
        /// </summary>
        public IConfigNode Simplize(IConfigNode root)
        {
            var oAuthConfig = new OAuthConfig
            {
                DisplayName = DisplayName,
                ClientId = ClientId,
                ClientSecret = ClientSecret,
                AuthorizationEndpoint = AuthorizationEndpoint,
                TokenEndpoint = TokenEndpoint,
                UserInformationEndpoint = UserInformationEndpoint,
                CallbackPath = CallbackPath,
                Scopes = Scopes.Where(s => !string.IsNullOrEmpty(s)).ToList(),
                RemoteAuthenticationTimeout = RemoteAuthenticationTimeout == DefaultRemoteAuthenticationTimeout ? null : RemoteAuthenticationTimeout,
                SaveTokens = !SaveTokens.HasValue || SaveTokens == DefaultSaveTokens ? null : SaveTokens,
                ClaimMappings = ClaimMappings == null ? null : (OAuthClaimMappings)ClaimMappings.Simplize(root)
            };

            return oAuthConfig;
        }

        /// <summary>
        /// Returns null unless the node is a V50.OAuthConfig; the V50 Scopes list is assigned
        /// directly, not copied.
        /// </summary>
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V50.OAuthConfig v50OAuthConfig)
            {
                DisplayName = v50OAuthConfig.DisplayName;
                ClientId = v50OAuthConfig.ClientId;
                ClientSecret = v50OAuthConfig.ClientSecret;
                AuthorizationEndpoint = v50OAuthConfig.AuthorizationEndpoint;
                TokenEndpoint = v50OAuthConfig.TokenEndpoint;
                UserInformationEndpoint = v50OAuthConfig.UserInformationEndpoint;
                CallbackPath = v50OAuthConfig.CallbackPath;
                Scopes = v50OAuthConfig.Scopes;
                RemoteAuthenticationTimeout = v50OAuthConfig.RemoteAuthenticationTimeout;
                SaveTokens = v50OAuthConfig.SaveTokens;
                // Claim mappings are migrated into a new object only when the V50 provider has
                // them.
                ClaimMappings = v50OAuthConfig.ClaimMappings == null ? null : (OAuthClaimMappings)new OAuthClaimMappings().MigrateFromPrevious(v50OAuthConfig.ClaimMappings, root);

                return this;
            }
            return null;
        }

        /// <summary>
        /// Always true, so ExternalAuthentication alone decides whether providers are written.
        /// </summary>
        public bool NeedSerialize(IConfigNode root)
        {
            return true;
        }
    }
}
