// Stand-in for the MonetDB cluster server node (AnalysisDBService): its settings, read from
// MonetDbCluster:Server:MonetDbServerConfig as the service configuration writes them.
using Grapecity.Enterprise.MonetDb.Cluster.Common.Configuration;

namespace Belrovan.MonetDb.Cluster.Server
{
    public class MonetDbServerConfig : ClusterBaseConfig
    {
        /// <summary>
        /// Connection string of the database this node drives; in this stand-in a PostgreSQL one.
        /// </summary>
        public string MonetDbConnectionString { get; set; }

        /// <summary>
        /// Port on HostName where the node answers MonetDB's MAPI protocol (MapiServer); 0 takes a free one.
        /// </summary>
        public int MapiPort { get; set; }
    }
}
