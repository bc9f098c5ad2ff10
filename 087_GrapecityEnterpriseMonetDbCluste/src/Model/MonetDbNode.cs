/*
 * Public node handle holding an ID and a connection string; its setters are internal, so outside
 * code builds one only through Create.
 */
using JetBrains.Annotations;

namespace Grapecity.Enterprise.MonetDb.Cluster.Client.Model;

[PublicAPI]
public sealed class MonetDbNode
{
    public string NodeID { get; internal set; }

    public string ConnectionString { get; internal set; }

    public static MonetDbNode Create(string nodeId, string connectionString) =>
        new()
        {
            NodeID = nodeId,
            ConnectionString = connectionString
        };
}
