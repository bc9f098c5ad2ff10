/*
 * Server cluster settings for the V51 schema. Migration copies host, port, secret and primary node
 * from a V50.ServerCluster and sets fixed heartbeat values. Simplize replaces blank values with
 * defaults.
 */
namespace ConfigMigration.Configuration.V51
{
    public class ServerCluster : BaseCluster
    {
        /// <summary>
        /// Hides the base DefaultPort with "51985", so every reference to DefaultPort in this
        /// class, Simplize included, uses this value.
        /// </summary>
        public new const string DefaultPort = "51985";

        public override string Port { get; set; } = DefaultPort;

        public PrimaryNode PrimaryNode { get; set; } = new PrimaryNode();

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is V50.ServerCluster node)
            {
                Port = node.Port;
                Host = node.Host;
                Secret = node.Secret;
                PrimaryNode = (PrimaryNode)new PrimaryNode().MigrateFromPrevious(node.PrimaryNode, root);
                HeartbeatInterval = 3;
                AcceptableHeartbeatPause = 10;
                Threshold = 12f;
                return this;
            }

            return null;
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            var cluster = new ServerCluster
            {
                PrimaryNode = PrimaryNode != null ? (PrimaryNode)PrimaryNode.Simplize(root) : (PrimaryNode)new PrimaryNode().Simplize(root),
                Host = !string.IsNullOrEmpty(Host) ? Host : DefaultHost,
                Port = !string.IsNullOrEmpty(Port) ? Port : DefaultPort,
                Secret = !string.IsNullOrEmpty(Secret) ? Secret : null,
            };
            // Missing heartbeat settings are filled in, so the simplified cluster always carries
            // all three values.
            cluster.HeartbeatInterval = HeartbeatInterval ?? 3; // default 3
            cluster.AcceptableHeartbeatPause = AcceptableHeartbeatPause ?? 10; // default 10
            cluster.Threshold = Threshold ?? 12f; // default 12

            return cluster;
        }
    }
}
