/*
 * Defines the OAuth2 login entries and their claim-name mappings for the V32 configuration tree,
 * each as a node with the same three operations. MigrateFromPrevious fills a fresh V32 node from
 * its V31 counterpart, and OAuthConfig migrates its nested OAuthClaimMappings through the same
 * call. Simplize builds a copy for output, and NeedSerialize tells the parent whether to write the
 * node at all. Both classes answer NeedSerialize with true, so a configured provider and its
 * mappings are always written.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ConfigMigration.Configuration.V32;

namespace ConfigMigration.Configuration.V32
{
    /// <summary>
    /// 集成OAuth2登录配置
    /// </summary>
    public class OAuthConfig : IConfigNode
    {
        /// <summary>
        /// Serves as both the DefaultValue attribute argument and the property initializer, so the
        /// declared default and a freshly built instance agree on 900.
        /// </summary>
        private const int DefaultRemoteAuthenticationTimeout = 900;

        public string DisplayName { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set;}
        public string AuthorizationEndpoint {get; set;}
        public string TokenEndpoint {get; set;}
        public string UserInformationEndpoint {get; set;}
        public string CallbackPath {get; set;}
        [DefaultValue(false)]
        public bool SaveTokens {get; set;}
        /// <summary>
        /// Starts as an empty list so that Simplize's filtering of Scopes has a list to work on for
        /// a freshly constructed instance.
        /// </summary>
        public List<string> Scopes {get; set;} = new List<string>();
        [DefaultValue(DefaultRemoteAuthenticationTimeout)]
        public int RemoteAuthenticationTimeout {get; set;} = DefaultRemoteAuthenticationTimeout;

        public OAuthClaimMappings ClaimMappings { get; set; }

        public IConfigNode Simplize(IConfigNode root)
        {
            // Copies every field into a new node, dropping null or empty scopes, so ["openid", "",
            // null] becomes ["openid"]. Nested mappings are simplified only when present, and stay
            // null otherwise.
            return new OAuthConfig()
            {
                DisplayName = DisplayName,
                ClientId = ClientId,
                ClientSecret = ClientSecret,
                AuthorizationEndpoint = AuthorizationEndpoint,
                TokenEndpoint = TokenEndpoint,
                UserInformationEndpoint = UserInformationEndpoint,
                CallbackPath = CallbackPath,
                Scopes = Scopes.Where(s => !string.IsNullOrEmpty(s)).Select(s => s).ToList(),
                RemoteAuthenticationTimeout = RemoteAuthenticationTimeout,
                SaveTokens = SaveTokens,
                ClaimMappings = (OAuthClaimMappings)ClaimMappings?.Simplize(root)
            };
        }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode != null)
            {
                // The previous node must be a V31 OAuthConfig, or this cast throws
                // InvalidCastException.
                var node = (Configuration.V31.OAuthConfig)prevNode;
                DisplayName = node.DisplayName;
                ClientId = node.ClientId;
                ClientSecret = node.ClientSecret;
                AuthorizationEndpoint = node.AuthorizationEndpoint;
                TokenEndpoint = node.TokenEndpoint;
                UserInformationEndpoint = node.UserInformationEndpoint;
                CallbackPath = node.CallbackPath;
                // Assigns the V31 list reference itself, so the old and new nodes share one List
                // instance until either one replaces it.
                Scopes = node.Scopes;
                RemoteAuthenticationTimeout = node.RemoteAuthenticationTimeout;
                SaveTokens = node.SaveTokens;

                // A missing V31 mapping stays null rather than taking the Id/Name/Email defaults
                // of a new OAuthClaimMappings.
                ClaimMappings = node.ClaimMappings == null ? null : (OAuthClaimMappings)new OAuthClaimMappings().MigrateFromPrevious(node.ClaimMappings, root);
                
                return this;
            }

            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return true;
        }
    }

    /// <summary>
    /// 集成OAuth2登录claim映射配置
    /// </summary>
    public class OAuthClaimMappings : IConfigNode
    {
        /// <summary>
        /// Only the first three claim names have defaults; the other four stay null unless
        /// configured or migrated.
        /// </summary>
        public string Id { get; set; } = "id";
        public string Name { get; set; } = "name";
        public string Email { get; set; } = "email";
        public string Surname { get; set; }
        public string GivenName { get; set; }
        public string MobilePhone { get; set;}
        public string Avatar { get; set;}

        public IConfigNode Simplize(IConfigNode root)
        {
            // Unlike the service nodes, this copies all seven names unchanged, so default names
            // such as "id" are still written.
            return new OAuthClaimMappings()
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
            if (prevNode != null)
            {
                var node = (Configuration.V31.OAuthClaimMappings)prevNode;
                Id = node.Id;
                Name = node.Name;
                Surname = node.Surname;
                GivenName = node.GivenName;
                Email = node.Email;
                MobilePhone = node.MobilePhone;
                Avatar = node.Avatar;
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
