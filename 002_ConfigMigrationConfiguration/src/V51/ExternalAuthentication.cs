/*
 * Holds the named OAuth providers and trims or migrates each one through OAuthConfig, keeping the
 * provider keys as they are.
 */
using System.Collections.Generic;
using System.Linq;
using ConfigMigration.Configuration.V50;

namespace ConfigMigration.Configuration.V51
{
    public class ExternalAuthentication : IConfigNode
    {
        public Dictionary<string, OAuthConfig> OAuth { get; set; }

        /// <summary>
        /// Each provider is simplified under its own key; a null entry stays null, and a null OAuth
        /// map stays null.
        /// </summary>
        public IConfigNode Simplize(IConfigNode root)
        {
            return new ExternalAuthentication
            {
                OAuth = OAuth?.ToDictionary(o => o.Key, o => (OAuthConfig) o.Value?.Simplize(root))
            };
        }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V50.ExternalAuthentication v5ExternalAuthentication)
            {
                // Keys are copied as they are, and null entries stay null instead of being
                // migrated.
                OAuth = v5ExternalAuthentication.OAuth?.ToDictionary(o => o.Key,
                    o => o.Value != null ? (OAuthConfig) new OAuthConfig().MigrateFromPrevious(o.Value, root) : null);
                return this;
            }
            return null;
        }

        /// <summary>
        /// Written only when at least one provider exists.
        /// </summary>
        public bool NeedSerialize(IConfigNode root) => OAuth != null && OAuth.Any();
    }
}
