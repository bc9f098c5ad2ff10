using System.IO;
using System.Text;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Messages;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Model;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Streaming;
using Newtonsoft.Json;

namespace MonetDbCluster.Tests;

/// <summary>
/// A payload streamed to another node under an abstract type carries its type names; the reading
/// node takes the cluster's own message types and no other named type.
/// </summary>
public class StreamingPayloadTests
{
    [Fact]
    public void TypeNamedPayload_ReadsClusterMessages_AndNoOtherType()
    {
        var sent = new MonetDbMetaMessage
        {
            MonetDbMeta = new MonetDbMeta
            {
                ConnectionString = "node-1",
                Schemas = new[] { new MonetDbSchemaMeta { Name = "sales", Tables = new[] { new MonetDbTableMeta { Name = "orders", RowCount = 3 } } } }
            }
        };
        using var stream = new MemoryStream();
        stream.Serialize<NeedAckMessage>(sent, handleTypeName: true);
        stream.Position = 0;

        var read = Assert.IsType<MonetDbMetaMessage>(stream.Deserialize<NeedAckMessage>(handleTypeName: true));
        Assert.Equal(sent.ID, read.ID);
        Assert.Equal(sent.MonetDbMeta, read.MonetDbMeta);

        using var other = new MemoryStream(Encoding.UTF8.GetBytes("{\"$type\":\"System.Text.StringBuilder, System.Private.CoreLib\"}"));
        Assert.Throws<JsonSerializationException>(() => other.Deserialize<object>(handleTypeName: true));
    }
}
