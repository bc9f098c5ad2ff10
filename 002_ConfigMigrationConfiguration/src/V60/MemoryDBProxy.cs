using System;
using System.ComponentModel;

namespace ConfigMigration.Configuration.V60
{
    /// <summary>
    /// Address and credentials for the MemoryDB service; local URIs on port 51987 count as
    /// defaults.
    /// </summary>
    public class MemoryDBProxy : IConfigNode
    {
        /// <summary>
        /// Default URI.
        /// </summary>
        private const string DefaultURI = null;

        /// <summary>
        /// Gets or sets the address for Memory Service human interface.
        /// </summary>
        [DefaultValue(DefaultURI)]
        public string URI { get; set; }

        /// <summary>
        /// Check if this node needs to be serialized.
        /// </summary>
        /// <param name="root">The root node.</param>
        /// <returns>True if this node needs to be serialized.</returns>
        public bool NeedSerialize(IConfigNode root)
        {
            // The root must be a SystemConfig, or the cast throws.
            var clusterHost = ((SystemConfig)root).Cluster.Host;

            // && binds tighter than ||. The URI is written only when it is non-null and is neither
            // the localhost nor the cluster host address on 51987; non-default Auth is written on
            // its own.
            return
                !string.Equals(URI, DefaultURI, StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(URI, $"http://localhost:51987") &&
                !string.Equals(URI, $"http://{clusterHost}:51987") ||
                Auth is { } node && node.NeedSerialize(root);
        }

        /// <summary>
        /// Exclude all the default values.
        /// </summary>
        /// <param name="root">The root node.</param>
        /// <returns>Slimmer node.</returns>
        public IConfigNode Simplize(IConfigNode root)
        {
            var clusterHost = ((SystemConfig)root).Cluster.Host;

            // The localhost form, an empty string and the cluster-host form all collapse to null.
            return new MemoryDBProxy
            {
                URI = string.Equals(URI, $"http://localhost:51987") ||
                    string.IsNullOrEmpty(URI) ||
                    string.Equals(URI, $"http://{clusterHost}:51987")
                    ? null
                    : URI,
                Auth = Auth is { } auth && auth.NeedSerialize(root)
                    ? (MemoryServiceAuth)auth.Simplize(root)
                    : null
            };
        }

        /// <summary>
        /// Copy values from the previous configuration node and return an upgraded node.
        /// </summary>
        /// <param name="prevNode">The previous configuration node.</param>
        /// <param name="root">The root node.</param>
        /// <returns>The upgraded node.</returns>
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V51.MemoryDBProxy oldObj)
            {
                // Only the localhost form is cleared here; the cluster-host form is kept until
                // Simplize.
                URI = string.Equals(oldObj.URI, $"http://localhost:51987")
                    ? null
                    : oldObj.URI;
                // Auth is always replaced, and comes back default when the old Auth is null or of
                // another type.
                Auth = (MemoryServiceAuth)new MemoryServiceAuth().MigrateFromPrevious(oldObj.Auth, root);
                return this;
            }

            // Unlike most nodes, this returns itself rather than null when prevNode is of another
            // type.
            return this;
        }

        /// <summary>
        /// Gets or sets the authentication required for mode-portal service to activate or deactivate memoryDB service.
        /// </summary>
        public MemoryServiceAuth Auth { get; set; } = new MemoryServiceAuth();
    }
}
