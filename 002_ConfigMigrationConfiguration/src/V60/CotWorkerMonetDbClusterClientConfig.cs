/*
 * Migrates and trims the V60 cluster-client settings for the worker, with 51995 as its default
 * port. Migration accepts only the V51 node of the same class and hands the copying to the base
 * class. Simplification rebuilds a fresh instance holding only the four fields that the base
 * simplification returns.
 */
using CurrentVersion = ConfigMigration.Configuration.V51;

namespace ConfigMigration.Configuration.V60
{
    public class CotWorkerMonetDbClusterClientConfig : MonetDbClusterClientConfigBase
    {
        public const int PORT = 51995;
        protected override int DefaultPort
        {
            get
            {
                return PORT;
            }
        }

        public override IConfigNode MigrateFromPrevious(IConfigNode prevNode, IConfigNode root)
        {
            if (prevNode is CurrentVersion.CotWorkerMonetDbClusterClientConfig)
            {
                var previous = (MonetDbClusterClientConfigBase)base.MigrateFromPrevious(prevNode, root);
                this.HostName = string.IsNullOrEmpty(previous.HostName) || previous.HostName == "localhost" || previous.HostName == "127.0.0.1" ? null : previous.HostName;
                return previous;
            }
            return null;
        }

        public override IConfigNode Simplize(IConfigNode root)
        {
            var settings = (MonetDbClusterClientConfigBase)base.Simplize(root);

            return new CotWorkerMonetDbClusterClientConfig
            {
                HostName = settings.HostName,
                Port = settings.Port,
                SeedNodes = settings.SeedNodes,
                AkkaHeartbeat = settings.AkkaHeartbeat
            };
        }
    }
}
