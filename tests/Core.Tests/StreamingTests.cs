using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.Streaming;
using GrapeCity.Enterprise.Data.Streaming.Client;
using GrapeCity.Enterprise.Data.Streaming.Host;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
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

    [Fact]
    public async Task DataSourceCommandPostsSqlAndReadsRowsFromServer()
    {
        using var server = new RowServer();
        using var connection = new DataSourceConnection();
        connection.ConnectionString = $"Host={server.Url};AccessToken=abc;DataSourceId=ds1;Revision=2";
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = "select name from t";
        var p = command.CreateParameter();
        p.ParameterName = "p1";
        p.Value = 5;
        command.Parameters.Add(p);

        using var reader = await command.ExecuteReaderAsync();
        Assert.True(reader.Read());
        Assert.Equal("select name from t|ds1|2|p1=5|Bearer abc", reader.GetString(0));
        Assert.Equal("/api/datasource/data", server.LastPath);
    }

    [Fact]
    public async Task SemanticCommandReadsAggregateKindsFromTheStream()
    {
        using var server = new RowServer();
        using var connection = new SemanticDataConnection();
        connection.ConnectionString = $"Host={server.Url};AccessToken=Bearer t;DataSourceId=m1";
        connection.Open();
        var command = (SemanticDataCommand)connection.CreateCommand();
        command.CommandText = "{}";

        using var reader = await command.ExecuteReaderAsync();
        Assert.True(reader.Read());
        Assert.Equal(AggregateFunction.Sum, command.GetAggregateFunction("total"));
        Assert.Equal(AggregateFunction.None, command.GetAggregateFunction("name"));
        Assert.Equal("/api/semantic/data", server.LastPath);
    }

    /// <summary>A loopback web app answering the streaming endpoints through the host part's results (014).</summary>
    private sealed class RowServer : IDisposable
    {
        private readonly WebApplication _app;
        public string Url { get; }
        public string LastPath { get; private set; }

        public RowServer()
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0").ConfigureKestrel(o => o.AllowSynchronousIO = true); // as the server (096) sets it
            _app = builder.Build();
            _app.Run(async ctx =>
            {
                LastPath = ctx.Request.Path;
                var body = JObject.Parse(await new StreamReader(ctx.Request.Body).ReadToEndAsync());
                var rows = new[] { new object[] { 3, "x" } };
                IActionResult result;
                if (LastPath == "/api/semantic/data")
                {
                    result = new SemanticStreamDataResult(new List<(string, Type, AggregateFunction)> { ("total", typeof(int), AggregateFunction.Sum), ("name", typeof(string), AggregateFunction.None) }, rows, null);
                }
                else
                {
                    var echo = $"{body["Sql"]}|{body["DatasourceId"]}|{body["Revision"]}|{string.Join(",", body["Parameters"].Select(x => $"{x["Name"]}={x["Value"]}"))}|{ctx.Request.Headers["Authorization"]}";
                    result = new StreamDataResult(new List<(string, Type)> { ("echo", typeof(string)) }, new[] { new object[] { echo } }, null);
                }
                await result.ExecuteResultAsync(new ActionContext(ctx, new RouteData(), new ActionDescriptor()));
            });
            _app.StartAsync().GetAwaiter().GetResult();
            Url = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }

        public void Dispose() => _app.DisposeAsync().AsTask().GetAwaiter().GetResult();
    }
}
