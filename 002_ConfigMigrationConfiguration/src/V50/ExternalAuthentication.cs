using System.Collections.Generic;
using System.Linq;

namespace ConfigMigration.Configuration.V50
{
    /// <summary>
    /// OAuth providers by key. The section is saved only when at least one provider exists.
    /// </summary>
    public class ExternalAuthentication : IConfigNode
    {
        public Dictionary<string, OAuthConfig> OAuth { get; set; }

        public IConfigNode Simplize(IConfigNode root)
        {
            // Keys are kept and null entries stay null. Each other entry is simplified on its own.
            return new ExternalAuthentication
            {
                OAuth = OAuth?.ToDictionary(o => o.Key, o => o.Value == null ? null : (OAuthConfig)o.Value.Simplize(root))
            };
        }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Release 4.0 is left out of the build, so migrating from it is compiled only with V40 defined.
#if V40
            if (prevNode is global::ConfigMigration.Configuration.V40.ExternalAuthentication auth)
            {
                // Each previous provider is migrated into a new OAuthConfig. A null previous
                // dictionary leaves OAuth null.
                OAuth = auth.OAuth?.ToDictionary(o => o.Key,
                    o => o.Value == null ? null : (OAuthConfig)new OAuthConfig().MigrateFromPrevious(o.Value, root));
                
                return this;
            }
#endif
            
            // Any other node type is not migrated and yields null.
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return OAuth != null && OAuth.Any();
        }
    }

    /// <summary>
    /// One OAuth provider. It always serializes, so all fields are written, including
    /// RemoteAuthenticationTimeout at its 900-second default.
    /// </summary>
    public class OAuthConfig : IConfigNode
    {
        public List<string> Scopes { get; set; } = new List<string>();
        private const int DefaultRemoteAuthenticationTimeout = 900;
        [System.ComponentModel.DefaultValue(DefaultRemoteAuthenticationTimeout)]
        public int RemoteAuthenticationTimeout { get; set; } = DefaultRemoteAuthenticationTimeout;
        public string DisplayName { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string AuthorizationEndpoint { get; set; }
        public string TokenEndpoint { get; set; }
        public string UserInformationEndpoint { get; set; }
        public string CallbackPath { get; set; }
        [System.ComponentModel.DefaultValue(false)]
        public bool SaveTokens { get; set; } = false;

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
                ClaimMappings = (OAuthClaimMappings)ClaimMappings?.Simplize(root)
            };
        }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Release 4.0 is left out of the build, so migrating from it is compiled only with V40 defined.
#if V40
            if (prevNode != null)
            {
                // Cast without a type check: any non-null node that is not a V40 OAuthConfig
                // throws InvalidCastException.
                var oAuthConfig = (global::ConfigMigration.Configuration.V40.OAuthConfig)prevNode;
                DisplayName = oAuthConfig.DisplayName;
                ClientId = oAuthConfig.ClientId;
                ClientSecret = oAuthConfig.ClientSecret;
                AuthorizationEndpoint = oAuthConfig.AuthorizationEndpoint;
                TokenEndpoint = oAuthConfig.TokenEndpoint;
                UserInformationEndpoint = oAuthConfig.UserInformationEndpoint;
                CallbackPath = oAuthConfig.CallbackPath;
                // Shares the previous list instead of copying it.
                Scopes = oAuthConfig.Scopes;
                RemoteAuthenticationTimeout = oAuthConfig.RemoteAuthenticationTimeout;
                SaveTokens = oAuthConfig.SaveTokens;
                ClaimMappings = oAuthConfig.ClaimMappings == null
                    ? null
                    : (OAuthClaimMappings) new OAuthClaimMappings().MigrateFromPrevious(oAuthConfig.ClaimMappings, root);
                
                return this;
            }
#endif

            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return true;
        }
    }

    /// <summary>
    /// Claim names mapped to user fields. The Id, Name and Email defaults apply only when no values
    /// are migrated in.
    /// </summary>
    public class OAuthClaimMappings : IConfigNode
    {
        public string Id { get; set; } = "id";
        public string Name { get; set; } = "name";
        public string Surname { get; set; }
        public string GivenName { get; set; }
        public string Email { get; set; } = "email";
        public string MobilePhone { get; set; }
        public string Avatar { get; set; }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new OAuthClaimMappings
            {
                Id = Id,
                Name = Name,
                Surname = Surname,
                GivenName = GivenName,
                Email = Email,
                MobilePhone = MobilePhone,
                Avatar = Avatar
            };
        }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Release 4.0 is left out of the build, so migrating from it is compiled only with V40 defined.
#if V40
            if (prevNode != null)
            {
                // Cast without a type check, as in OAuthConfig.
                var claimMappings = (global::ConfigMigration.Configuration.V40.OAuthClaimMappings)prevNode;
                Id = claimMappings.Id;
                Name = claimMappings.Name;
                Surname = claimMappings.Surname;
                GivenName = claimMappings.GivenName;
                Email = claimMappings.Email;
                MobilePhone = claimMappings.MobilePhone;
                Avatar = claimMappings.Avatar;
                
                return this;
            }
#endif

            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return true;
        }
    }
}
