/*
 * Cluster settings for the V51 config schema. MigrateFromPrevious copies host, port, secret, role
 * and primary node from a V50.Cluster and fills the heartbeat settings with fixed values. Simplize
 * builds a fresh Cluster in which blank values are replaced by defaults. The primary node is kept
 * only for non-primary roles, through GetPrimaryNode, which simplizes either the existing node or
 * a new default one.
 */
using System;
using System.Xml.Serialization;
using ExtendedXmlSerializer;
using ExtendedXmlSerializer.Configuration;
using ExtendedXmlSerializer.ExtensionModel.Xml;

namespace ConfigMigration.Configuration.V51
{
    public class Cluster : BaseCluster
    {
        public override string Port { get; set; } = "51986";

        public string Role { get; set; } = "primary";

        private const string DefaultRole = "primary";

        public PrimaryNode PrimaryNode { get; set; }
        private const string DefaultConnectionString =
            "Host=localhost;Port=5444;UserName=cyravex-enterprise;Password=<password>;Database=wynmonitor;";
        
        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            // Any other node type, including null, yields null, so the caller can tell that
            // migration did not apply.
            if (prevNode is V50.Cluster node)
            {
                Port = node.Port;
                Host = node.Host;
                Secret = node.Secret;
                Role = node.Role;
                PrimaryNode = (PrimaryNode)new PrimaryNode().MigrateFromPrevious(node.PrimaryNode, root);
                // The heartbeat settings are set to 3, 10 and 12 rather than copied from the V50
                // node.
                HeartbeatInterval = 3;
                AcceptableHeartbeatPause = 10;
                Threshold = 12f;
                return this;
            }

            return null;
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            // Every field gets a concrete value, so defaults are written out explicitly rather
            // than dropped; Host and Port fall back to the inherited DefaultHost and DefaultPort.
            var cluster = new Cluster
            {
                Role = !string.IsNullOrEmpty(Role) ? Role : DefaultRole,
                PrimaryNode = GetPrimaryNode(root),
                HeartbeatInterval = HeartbeatInterval ?? 3, // default 3
                AcceptableHeartbeatPause = AcceptableHeartbeatPause ?? 10, // default 10
                Threshold = Threshold ?? 12f, // default 12
                Host = !string.IsNullOrEmpty(Host) ? Host : DefaultHost,
                Port = !string.IsNullOrEmpty(Port) ? Port : DefaultPort,
                Secret = !string.IsNullOrEmpty(Secret) ? Secret : null,
            };

            return cluster;
        }

        protected PrimaryNode GetPrimaryNode(IConfigNode root)
        {
            // Reads this instance's Role, not the defaulted one built in Simplize: Role "Primary"
            // matches ignoring case and gives null, while a null Role fails the match and still
            // builds a PrimaryNode.
            if (DefaultRole.Equals(Role, StringComparison.OrdinalIgnoreCase)) return null;
            return PrimaryNode == null ? (PrimaryNode)new PrimaryNode().Simplize(root) : (PrimaryNode)PrimaryNode.Simplize(root);
        }
    }
}
