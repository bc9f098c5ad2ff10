using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.MonetDB;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Exceptions;
using Grapecity.Enterprise.MonetDb.Cluster.Client.Model;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Process;

namespace MonetDbCluster.Tests;

public class ClusterTests : IClassFixture<ClusterFixture>
{
    private readonly ClusterFixture _cluster;

    public ClusterTests(ClusterFixture cluster)
    {
        _cluster = cluster;
    }

    [Fact]
    public async Task RunDDLCommand_CreatesSchemaAndTable_FoundOnTheNode()
    {
        await _cluster.Client.RunDDLCommandAsync("CREATE SCHEMA \"sales\"", _cluster.Node);
        await _cluster.Client.RunDDLCommandAsync("CREATE TABLE \"sales\".\"orders\" (\"_id\" BIGINT, \"amount\" DECIMAL(18,2))", _cluster.Node);

        var found = await _cluster.Client.FindMonetDbNodeAsync("sales", "orders");

        Assert.Equal(_cluster.Node.NodeID, found.NodeID);
        var missing = await Assert.ThrowsAsync<MonetDbClusterException>(() => _cluster.Client.FindMonetDbNodeAsync("sales", "returns"));
        Assert.Equal(100000003, missing.ErrorCode);
    }

    [Fact]
    public async Task MonetDbProvider_OpensTheNodeConnectionString_AndReadsRowsPastOneReplyBlock()
    {
        await _cluster.Client.RunDDLCommandAsync("CREATE SCHEMA \"shop\"", _cluster.Node);
        await _cluster.Client.RunDDLCommandAsync("CREATE TABLE \"shop\".\"items\" (\"name\" clob, \"price\" double, \"n\" BIGINT)", _cluster.Node);
        await _cluster.Client.RunWriteCommandAsync("INSERT INTO \"shop\".\"items\" SELECT 'item ' || i, i * 0.5, i FROM generate_series(1, 300) i", _cluster.Node, "shop", "items", false);

        // The MonetDB provider (030) on the connection string the node announces.
        using var connection = new GcMonetDBConnection(_cluster.Node.ConnectionString);
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = "select \"name\", \"price\", \"n\" from \"shop\".\"items\" where \"name\" <> @skip order by \"n\"";
        command.Parameters.Add(new GCDbParameter("@skip", "item 2"));
        using var reader = command.ExecuteReader();

        Assert.Equal(typeof(double), reader.GetFieldType(1));
        var rows = new List<(object, object, object)>();
        while (reader.Read())
        {
            rows.Add((reader.GetValue(0), reader.GetValue(1), reader.GetValue(2)));
        }
        Assert.Equal(299, rows.Count);
        Assert.Equal<(object, object, object)>(("item 1", 0.5d, 1L), rows[0]);
        Assert.Equal<(object, object, object)>(("item 300", 150d, 300L), rows[^1]);
    }

    [Fact]
    public async Task RunDDLCommand_InvalidSql_FailsWithServerError()
    {
        var ex = await Assert.ThrowsAsync<MonetDbClusterException>(
            () => _cluster.Client.RunDDLCommandAsync("CREATE TABLE \"no_such_schema\".\"t\" (\"a\" INT)", _cluster.Node));

        Assert.Equal(200000002, ex.ErrorCode);
    }

    [Fact]
    public async Task ExclusiveLock_TakenOnce_CheckedAndReleased()
    {
        var first = await _cluster.Client.TryGetExclusiveLock("model-1", _cluster.Node, expireTime: TimeSpan.FromMinutes(1));
        Assert.True(first.LockTaken);

        var second = await _cluster.Client.TryGetExclusiveLock("model-1", _cluster.Node, "other", TimeSpan.FromMilliseconds(500));
        Assert.False(second.LockTaken);
        Assert.True(await _cluster.Client.CheckExclusiveLock("model-1", first.LockNo, _cluster.Node, true));

        var released = await _cluster.Client.ReleaseExclusiveLock("model-1", first.LockNo, _cluster.Node);

        Assert.True(released.Released);
        Assert.False(await _cluster.Client.CheckExclusiveLock("model-1", first.LockNo, _cluster.Node));
        Assert.True((await _cluster.Client.TryGetExclusiveLock("model-1", _cluster.Node, "other")).LockTaken);
    }

    [Fact]
    public async Task TransportFiles_StreamsFileToRemoteNode_AndCleansUp()
    {
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bin");
        var content = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
        await File.WriteAllBytesAsync(file, content);
        try
        {
            var result = await _cluster.Client.TransportFiles(new[] { file }, _cluster.Node);

            Assert.Equal(TransportStatus.RemoteCopy, result.TransportStatus);
            var remote = Assert.Single(result.RemoteFilePaths);
            Assert.NotEqual(file, remote);
            Assert.Equal(content, await File.ReadAllBytesAsync(remote));

            await _cluster.Client.CleanupTransportFiles(result.TransportID, _cluster.Node);
            Assert.False(File.Exists(remote));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void CacheLoadResults_ReadFailureOfEveryEntity_NoneOnSuccess()
    {
        var (loaded, failed) = (new CacheEntity("loaded"), new CacheEntity("failed"));
        using var context = GetDataContext.CreateInstance(1, new IEntity[] { loaded, failed }, null);
        var error = new InvalidOperationException("copy failed");
        context.AddSuccessResult(loaded, 3, RefreshPolicy.FullRefresh);
        context.AddFailResult(failed, error, typeof(ExecuteMonetDbSql));

        var results = context.GetResult().EntityResults;

        Assert.Equal(new Exception[] { null, error }, results.Select(r => r.Exception));
        Assert.Equal(new[] { null, typeof(ExecuteMonetDbSql) }, results.Select(r => r.FailedMiddleware));
    }

    [Fact]
    public async Task CacheLoad_GroupFailsPartway_ItsTableIsDroppedAgain()
    {
        var (loaded, failed) = (new CacheEntity("loaded"), new CacheEntity("failed"));
        using var context = GetDataContext.CreateInstance(2, new IEntity[] { loaded, failed }, null);
        context.MonetDbNode = _cluster.Node;
        context.Forward();
        context.SetState(new MonetDbSqlSet
        {
            Init = new MonetDbSqlInit { InitQuery = "CREATE SCHEMA \"cache\"", FallbackQuery = MonetDbSqlQuery.Ignore },
            Groups = new[]
            {
                Group(loaded, "CREATE TABLE \"cache\".\"loaded\" (\"x\" INT)"),
                Group(failed, "CREATE TABLE \"cache\".\"failed\" (\"x\" INT)", "CREATE TABLE \"no_such_schema\".\"t\" (\"x\" INT)")
            }
        });
        context.Forward();

        await new ExecuteMonetDbSql(_ => Task.CompletedTask, _cluster.Client, null).ProcessAsync(context);

        Assert.Equal(_cluster.Node.NodeID, (await _cluster.Client.FindMonetDbNodeAsync("cache", "loaded")).NodeID);
        await Assert.ThrowsAsync<MonetDbClusterException>(() => _cluster.Client.FindMonetDbNodeAsync("cache", "failed"));

        static MonetDbSqlGroup Group(IEntity entity, params string[] queries) => new()
        {
            Entity = entity,
            Queries = queries.Select(q => (MonetDbSqlQuery)q).ToArray(),
            FallbackQuery = $"DROP TABLE IF EXISTS \"cache\".\"{entity.Id}\""
        };
    }

    private sealed record CacheEntity(string Id) : IEntity
    {
        public string Name => Id;
        public bool IsHidden => false;
        public string Binding => Id;
        public EntityBindingType BindingType => default;
        public IReadOnlyList<IAttribute> Attributes => Array.Empty<IAttribute>();
        public IModel OwnerModel => null;
        public IDataSource OwnerDataSource => null;
    }
}
