using System;
using System.ComponentModel;
using CurrentVersion = ConfigMigration.Configuration.V51;

namespace ConfigMigration.Configuration.V60
{
    public class DataSourceProxy : IConfigNode
    {
        [DefaultValue(DefaultURI)]
        public string URI { get; set; } = DefaultURI;

        public JavaDataSourceServiceAuth Auth { get; set; } = new JavaDataSourceServiceAuth();

        public const string DefaultURI = null;

        public bool NeedSerialize(IConfigNode root)
        {
            var clusterHost = ((SystemConfig)root).Cluster.Host;
            return !String.Equals(this.URI, "http://localhost:51988") && !String.Equals(this.URI, null) && !String.Equals(this.URI, "http://" + clusterHost + ":51988") ||
                this.Auth != null && this.Auth.NeedSerialize(root);
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            var clusterHost = ((SystemConfig)root).Cluster.Host;
            return new DataSourceProxy
            {
                URI = string.Equals(this.URI, "http://localhost:51988") || string.Equals(this.URI, null) || string.Equals(this.URI, "http://" + clusterHost + ":51988") ? null : this.URI,
                Auth = (this.Auth != null && this.Auth.NeedSerialize(root)) ? (JavaDataSourceServiceAuth)this.Auth.Simplize(root) : null
            };
        }

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            var prev = prevNode as CurrentVersion.DataSourceProxy;
            if (prev != null)
            {
                this.URI = string.Equals(prev.URI, "http://localhost:51988") ? null : prev.URI;
                // Auth is migrated through a fresh instance even when the previous Auth is null.
                this.Auth = (JavaDataSourceServiceAuth)new JavaDataSourceServiceAuth().MigrateFromPrevious(prev.Auth, root);
                return this;
            }

            return null;
        }
    }
}
