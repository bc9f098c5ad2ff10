/*
 * Holds the V60 external-authentication node: a keyed set of OAuth providers plus an optional SSO
 * block. Migration copies each V51 OAuth entry through OAuthConfig's own migration and leaves SSO
 * empty. Simplification rebuilds the node, simplifying each provider and dropping SSO when it
 * reports nothing to write.
 */
using System.Collections.Generic;
using System.Linq;

namespace ConfigMigration.Configuration.V60
{
    public class ExternalAuthentication : IConfigNode
    {
        /// <summary>
        /// OAuth实现列表，非空
        /// </summary>
        public Dictionary<string, OAuthConfig> OAuth { get; set; }

        /// <summary>
        /// SSO认证配置
        /// </summary>
        public SSOConfig SSO { get; set; }

        public IConfigNode Simplize(IConfigNode root)
        {
            var node = new ExternalAuthentication()
            {
                OAuth = OAuth?.ToDictionary(o => o.Key, o => o.Value?.Simplize(root) as OAuthConfig),
                SSO = (SSO != null && SSO.NeedSerialize(root)) ? SSO.Simplize(root) as SSOConfig : null
            };
            return node;
        }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is Configuration.V51.ExternalAuthentication node)
            {
                OAuth = node.OAuth?.ToDictionary(o => o.Key, o => o.Value == null ? null : new OAuthConfig().MigrateFromPrevious(o.Value, root) as OAuthConfig);
                SSO = null;
                return this;
            }

            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            // True when at least one OAuth entry exists or SSO asks to be written; an empty
            // dictionary together with a null SSO yields false.
            return (OAuth != null && OAuth.Any()) || (SSO != null && SSO.NeedSerialize(root));
        }
    }
}
