/*
 * Default router that chooses, from per-node metadata, the node holding the fewest tables summed
 * across all of its schemas.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.InternalService;

internal class DefaultRoutingLogic : IRoutingLogic
{
    public MonetDbNode Select(
        [NotNull] string schema,
        [MaybeNull] string table,
        [NotNull] Dictionary<NodeInfo, MonetDbMeta> map)
    {
        // With no metadata available, it returns null instead of throwing.
        if (map == null || map.Count == 0)
        {
            return null;
        }

        // OrderBy is stable, so ties go to the first node in enumeration order; with nodes holding
        // 3 and 5 tables, the 3-table node is chosen.
        var kvp = map.OrderBy(p => p.Value.Schemas.SelectMany(q => q.Tables).Count()).First();
        return new MonetDbNode
        {
            NodeID = kvp.Key.ID,
            ConnectionString = kvp.Value.ConnectionString
        };
    }
}
