/*
 * Holds the V40 map of named OAuth providers and fills it from a V32 node by migrating each entry.
 * Simplize copies the map through each entry's own Simplize, and the node is written out only when
 * the map has at least one entry.
 */
using System.Collections.Generic;
using System.Linq;

namespace ConfigMigration.Configuration.V40
{
    public class ExternalAuthentication : IConfigNode
    {
        public Dictionary<string, OAuthConfig> OAuth { get; set; }
        public IConfigNode Simplize(IConfigNode root)
        {
            return new ExternalAuthentication
            {
                OAuth = OAuth?.ToDictionary(o => o.Key, o => o.Value?.Simplize(root) as OAuthConfig)
            };
        }
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V32.ExternalAuthentication auth)
            {
                // Null entries stay null and are not migrated.
                OAuth = auth?.OAuth?.ToDictionary(o => o.Key, o => o.Value == null ? null : new OAuthConfig().MigrateFromPrevious(o.Value, root) as OAuthConfig);
                return this;
            }
            return null;
        }
        public bool NeedSerialize(IConfigNode root)
        {
            return OAuth != null && OAuth.Any();
        }
    }
}
