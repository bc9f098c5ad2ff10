/*
 * Describes one V40 OAuth provider entry: client credentials, endpoints, scopes, timeout, token
 * saving and claim mappings. MigrateFromPrevious copies a V32 entry field by field and migrates
 * its claim mappings. Simplize copies the entry while dropping empty scopes and simplifying the
 * mappings. NeedSerialize always returns true, so every entry is written.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ConfigMigration.Configuration.V40
{
    public class OAuthConfig : IConfigNode
    {
        /// <summary>
        /// The property initializer and its DefaultValue attribute share this constant, so a
        /// serializer that honours DefaultValue can omit the timeout when it still equals 900.
        /// </summary>
        private const int DefaultRemoteAuthenticationTimeout = 900;
        public string DisplayName { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string AuthorizationEndpoint { get; set; }
        public string TokenEndpoint { get; set; }
        public string UserInformationEndpoint { get; set; }
        public string CallbackPath { get; set; }
        public List<string> Scopes { get; set; } = new List<string>();
        [DefaultValue(DefaultRemoteAuthenticationTimeout)]
        public int RemoteAuthenticationTimeout { get; set; } = DefaultRemoteAuthenticationTimeout;
        [DefaultValue(false)]
        public bool SaveTokens { get; set; }
        public OAuthClaimMappings ClaimMappings { get; set; }
        public IConfigNode Simplize(IConfigNode root)
        {
            return new OAuthConfig
            {
                DisplayName = DisplayName,
                ClientId = ClientId,
                ClientSecret = ClientSecret,
                AuthorizationEndpoint = AuthorizationEndpoint,
                TokenEndpoint = TokenEndpoint,
                UserInformationEndpoint = UserInformationEndpoint,
                CallbackPath = CallbackPath,
                Scopes = Scopes.Where(s => !string.IsNullOrEmpty(s)).ToList(),
                RemoteAuthenticationTimeout = RemoteAuthenticationTimeout,
                SaveTokens = SaveTokens,
                ClaimMappings = ClaimMappings?.Simplize(root) as OAuthClaimMappings,
            };
        }
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode != null)
            {
                var node = prevNode as V32.OAuthConfig;
                DisplayName = node.DisplayName;
                ClientId = node.ClientId;
                ClientSecret = node.ClientSecret;
                AuthorizationEndpoint = node.AuthorizationEndpoint;
                TokenEndpoint = node.TokenEndpoint;
                UserInformationEndpoint = node.UserInformationEndpoint;
                CallbackPath = node.CallbackPath;
                Scopes = node.Scopes;
                RemoteAuthenticationTimeout = node.RemoteAuthenticationTimeout;
                SaveTokens = node.SaveTokens;
                // Claim mappings are migrated into a new object only when the old entry has them;
                // otherwise they stay null.
                ClaimMappings = node.ClaimMappings == null ? null:new OAuthClaimMappings().MigrateFromPrevious(node.ClaimMappings, root) as OAuthClaimMappings;
                return this;
            }
            return null;
        }
        public bool NeedSerialize(IConfigNode root)
        {
            return true;
        }
    }
}
