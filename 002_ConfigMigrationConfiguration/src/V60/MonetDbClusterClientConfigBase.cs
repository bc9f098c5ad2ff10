using System.Collections.Generic;

using System.Linq;

namespace ConfigMigration.Configuration.V60
{
    public class MonetDbClusterClientConfigBase : IConfigNode
    {
        /// <summary>
        /// Is 0 unless a derived class overrides it.
        /// </summary>
        protected virtual int DefaultPort { get; }

        /// <summary>
        /// The constructor reads DefaultPort through virtual dispatch, so a derived override
        /// supplies the value. An override that depends on fields the derived constructor has not
        /// yet set would not see them.
        /// </summary>
        public MonetDbClusterClientConfigBase()
        {
            Port = DefaultPort;
        }

        [System.ComponentModel.DefaultValue(null)]
        public string HostName { get; set; }

        [System.ComponentModel.DefaultValue(null)]
        public virtual int? Port { get; set; }

        public List<string> SeedNodes { get; set; }

        [System.ComponentModel.DefaultValue(null)]
        public AkkaHeartbeatConfig AkkaHeartbeat { get; set; }

        /// <summary>
        /// Unlike the service nodes, this returns null when prevNode is not the V51 type.
        /// </summary>
        public virtual IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is ConfigMigration.Configuration.V51.MonetDbClusterClientConfigBase obj)
            {
                // Loopback names are matched ignoring case and turned into null, so the host falls
                // back to a default.
                HostName = string.IsNullOrEmpty(obj.HostName) || string.Equals(obj.HostName, "localhost", System.StringComparison.OrdinalIgnoreCase)
                           || string.Equals(obj.HostName, "127.0.0.1", System.StringComparison.OrdinalIgnoreCase)
                           ? null
                           : obj.HostName;
                Port = obj.Port;
                // Select(s => s).ToList() copies the list, so the V51 list is not shared.
                SeedNodes = MonetDBClusterBootstrap.SeedNodesNeedSerialize(obj.SeedNodes)
                    ? obj.SeedNodes.Select(s => s).ToList()
                    : null;

                var conf = new AkkaHeartbeatConfig(obj.HeartbeatInterval, obj.AcceptableHeartbeatPause, obj.Threshold);
                AkkaHeartbeat = conf.NeedSerialize(root) ? conf : null;

                return this;
            }

            return null;
        }

        /// <summary>
        /// The host checks here are ordinal and case-sensitive, unlike the checks during migration.
        /// For example, LOCALHOST is cleared by migration but counts as changed here.
        /// </summary>
        public virtual bool NeedSerialize(IConfigNode root)
        {
            var clusterHost = ((SystemConfig) root).Cluster.Host;

            return !(string.IsNullOrEmpty(HostName)
                     || string.Equals(HostName, "localhost")
                     || string.Equals(HostName, "127.0.0.1")
                     || string.Equals(HostName, clusterHost))
                   || Port != DefaultPort
                   || MonetDBClusterBootstrap.SeedNodesNeedSerialize(SeedNodes)
                   || AkkaHeartbeat != null && AkkaHeartbeat.NeedSerialize(root);
        }

        /// <summary>
        /// Always returns a plain MonetDbClusterClientConfigBase, even when called on a derived
        /// instance. Object initializer values replace the Port that the constructor set.
        /// </summary>
        public virtual IConfigNode Simplize(IConfigNode root)
        {
            var clusterHost = ((SystemConfig) root).Cluster.Host;

            return new MonetDbClusterClientConfigBase
            {
                HostName = string.IsNullOrEmpty(HostName) || string.Equals(HostName, "localhost")
                           || string.Equals(HostName, "127.0.0.1")
                           || string.Equals(HostName, clusterHost)
                    ? null
                    : HostName,

                Port = Port != DefaultPort ? Port : null,
                SeedNodes = MonetDBClusterBootstrap.SeedNodesNeedSerialize(SeedNodes) ? SeedNodes : null,
                AkkaHeartbeat = AkkaHeartbeat != null && AkkaHeartbeat.NeedSerialize(root)
                    ? (AkkaHeartbeatConfig) AkkaHeartbeat.Simplize(root)
                    : null
            };
        }
    }
}
