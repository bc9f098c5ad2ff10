/*
 * Holds the host and port of the primary node. NeedSerialize always returns true, so this node is
 * always written. Simplize keeps both values, except that a null Host becomes DefaultHost.
 */
namespace ConfigMigration.Configuration.V60
{
    public class PrimaryNode : IConfigNode
    {
        private const string DefaultHost = "127.0.0.1";
        private const string DefaultPort = "51986";

        public string Host { get; set; } = DefaultHost;

        public string Port { get; set; } = DefaultPort;

        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is ConfigMigration.Configuration.V51.PrimaryNode primaryNode)
            {
                Host = primaryNode.Host;
                Port = primaryNode.Port;
                return this;
            }

            // Returns null, not this, when prevNode is not the V51 type.
            return null;
        }

        public bool NeedSerialize(IConfigNode root)
        {
            return true;
        }

        public IConfigNode Simplize(IConfigNode root)
        {
            return new PrimaryNode
            {
                Host = Host ?? DefaultHost,
                Port = Port
            };
        }
    }
}
