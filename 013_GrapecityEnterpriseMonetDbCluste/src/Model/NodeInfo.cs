/*
 * Describes a cluster node by its ID, its role and its Akka actor system address.
 */
using Akka.Actor;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Model
{
    public class NodeInfo
    {
        public string ID { get; set; }

        public string Role { get; set; }

        public Address Address { get; set; }
    }
}
