/*
 * Contract for choosing which MonetDbNode serves a schema and optional table, given metadata per
 * node.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.InternalService;

public interface IRoutingLogic
{
    /// <summary>
    /// The table may be null; schema and map must not be.
    /// </summary>
    MonetDbNode Select([NotNull] string schema, [MaybeNull] string table, [NotNull] Dictionary<NodeInfo, MonetDbMeta> map);
}
