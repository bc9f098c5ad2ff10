using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.Streaming;
using Xunit;

public class StreamingTests
{
    [Fact]
    public async Task RowStreamRoundTripKeepsTypesAndNulls()
    {
        var stream = new MemoryStream();
        var when = new DateTime(2024, 5, 6, 7, 8, 9);
        await new DataRowStreamWriter(stream, Encoding.UTF8).WriteAsync(
            new List<(string, Type)> { ("id", typeof(int)), ("name", typeof(string)), ("at", typeof(DateTime)) },
            new[] { new object[] { 1, "a", when }, new object[] { 2L, null, when } });
        stream.Position = 0;

        using var reader = new DataRowStreamReader(stream, Encoding.UTF8);
        Assert.Equal(3, reader.FieldCount);
        Assert.True(reader.Read());
        Assert.Equal((1, "a", when), (reader.GetInt32(0), reader.GetString(1), reader.GetDateTime(2)));
        Assert.True(reader.Read());
        Assert.Equal(2, reader.GetInt32(reader.GetOrdinal("ID")));
        Assert.True(reader.IsDBNull(1));
        Assert.False(reader.Read());
    }

    [Fact]
    public void TruncatedStreamIsRejected()
    {
        Assert.Throws<EndOfStreamException>(() => new DataRowStreamReader(new MemoryStream(new byte[] { 29, 30 }), Encoding.UTF8));
    }

    /// <summary>
    /// The semantic stream carries each field's aggregate kind ahead of the rows. The clients (081)
    /// run against the server's stream routes in DatasetPlugins.Tests.
    /// </summary>
    [Fact]
    public async Task SemanticStreamCarriesAggregateKindsBeforeTheRows()
    {
        var stream = new MemoryStream();
        await new SemanticDataRowStreamWriter(stream, Encoding.UTF8).WriteAsync(
            new List<(string, Type, AggregateFunction)> { ("total", typeof(int), AggregateFunction.Sum), ("name", typeof(string), AggregateFunction.None) },
            new[] { new object[] { 3, "x" } });
        stream.Position = 0;

        using var reader = new SemanticDataRowStreamReader(stream, Encoding.UTF8);
        Assert.Equal(AggregateFunction.Sum, reader.GetAggregateFunction("TOTAL"));
        Assert.Equal(AggregateFunction.None, reader.GetAggregateFunction("name"));
        Assert.True(reader.Read());
        Assert.Equal((3, "x"), (reader.GetInt32(0), reader.GetString(1)));
    }
}
