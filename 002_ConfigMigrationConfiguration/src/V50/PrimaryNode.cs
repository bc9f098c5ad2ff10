/*
 * Holds the host and port of a primary node. Migration always returns null, NeedSerialize always
 * returns true, and Simplize copies both values.
 */
namespace ConfigMigration.Configuration.V50
{
    public class PrimaryNode : IConfigNode
    {
        public string Host { get; set; } = DefaultHost;
        public string Port { get; set; } = DefaultPort;
        private const string DefaultHost = "127.0.0.1";
        private const string DefaultPort = "51986";
        
        public IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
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
