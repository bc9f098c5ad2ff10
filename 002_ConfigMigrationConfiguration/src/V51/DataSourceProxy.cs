/*
 * Holds the address and auth of the data source proxy, trims them to non-default values for saving
 * and fills them from the V50 proxy node.
 */
using System.ComponentModel;
using ConfigMigration.Configuration.V50;

namespace ConfigMigration.Configuration.V51
{
    public class DataSourceProxy : IConfigNode
    {
        public const string DefaultURI = "http://localhost:51988";

        [DefaultValue(DefaultURI)]
        public string URI { get; set; } = DefaultURI;
        public JavaDataSourceServiceAuth Auth { get; set; } = new JavaDataSourceServiceAuth();

        /// <summary>
        /// True when the URI differs from the default or a non-null Auth has something to write.
        /// </summary>
        public bool NeedSerialize(IConfigNode root)
        {
            return !string.Equals(URI, DefaultURI) 
                   || (Auth != null && Auth.NeedSerialize(root));
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            // A default URI becomes null, and Auth is simplified only when it has something to
            // write.
            var node = new DataSourceProxy
            {
                URI = string.Equals(URI, DefaultURI) ? null : URI,
                Auth = Auth != null && Auth.NeedSerialize(root) ? (JavaDataSourceServiceAuth)Auth.Simplize(root) : null,
            };
            return node;
        }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Returns null for any node that is not a V50 proxy; otherwise copies the URI and
            // migrates Auth into a new auth object.
            if (prevNode is V50.DataSourceProxy v5Portal)
            {
                URI = v5Portal.URI;
                Auth = (JavaDataSourceServiceAuth) new JavaDataSourceServiceAuth().MigrateFromPrevious(v5Portal.Auth, root);
                return this;
            }
            return null;
        }
    }
}
