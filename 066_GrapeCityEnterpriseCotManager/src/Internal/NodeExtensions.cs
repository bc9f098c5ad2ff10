/*
 * Converts between the cluster client's MonetDbNode and AnalysisDbInfo, carrying over the node id
 * and connection string; a converted node is always tagged as MonetDB.
 */
using GrapeCity.Enterprise.CotManager.Abstractions;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

namespace GrapeCity.Enterprise.CotManager.Internal
{
    public static class NodeExtensions
    {
        public static AnalysisDbInfo Convert(this MonetDbNode node)
            => new AnalysisDbInfo(AnalysisDatabaseType.MonetDB, node.ConnectionString, node.NodeID);

        public static MonetDbNode Convert(this AnalysisDbInfo dbInfo)
            => MonetDbNode.Create(dbInfo.NodeId, dbInfo.ConnectionString);
    }
}
