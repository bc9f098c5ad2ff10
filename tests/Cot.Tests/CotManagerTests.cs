using Belrovan.CotManager.Facade;
using GrapeCity.Enterprise.CotManager;
using GrapeCity.Enterprise.CotManager.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace Cot.Tests;

public class CotManagerTests
{
    private static readonly AnalysisDbInfo Node = new(AnalysisDatabaseType.MonetDB, "Host=node1", "node1");

    /// <summary>Takes the bulk-load files as the node would and keeps their bytes.</summary>
    private sealed class KeepingFileProcessor : ITempDataFileProcessor
    {
        public readonly List<byte[]> Files = new();
        public readonly List<string> Purged = new();

        public Task<(string[] targetTempDataFiles, string transportId)> ProcessTempDataFile(AnalysisDbInfo dbInfo, string[] localTempDataFiles)
        {
            Files.AddRange(localTempDataFiles.Select(File.ReadAllBytes));
            return Task.FromResult((localTempDataFiles.Select(Path.GetFileName).ToArray(), "t1"));
        }

        public Task OnPurgeTempDataFiles(AnalysisDbInfo dbInfo, string transportId)
        {
            Purged.Add(transportId);
            return Task.CompletedTask;
        }
    }

    private sealed class RecordingRedirector : ICUDSQLRedirector
    {
        public readonly List<string> Sql = new();

        public Task Redirect(AnalysisDbInfo dbInfo, string sql, int maxRetryTimes)
        {
            Sql.Add(sql);
            return Task.CompletedTask;
        }
    }

    private sealed class OneNode : IMonetDbClusterAdapter
    {
        public Task<AnalysisDbInfo> Create(string schemaName, string tableName) => Task.FromResult(Node);
        public Task<AnalysisDbInfo> Get(string schemaName, string tableName) => Task.FromResult(Node);
        public Task<AnalysisDbInfo[]> GetAll() => Task.FromResult(new[] { Node });
    }

    private static (ICotDbManager, KeepingFileProcessor, RecordingRedirector, string) Manager()
    {
        var files = new KeepingFileProcessor();
        var sql = new RecordingRedirector();
        var dir = Path.Combine(Path.GetTempPath(), "cot_" + Guid.NewGuid().ToString("N"));
        var provider = new ServiceCollection().AddLogging()
            .AddCotManager(_ => dir, tempDataFileProcessor: _ => files, cudSQLRedirector: _ => sql)
            .AddSingleton<IMonetDbClusterAdapter, OneNode>()
            .BuildServiceProvider();
        return (provider.GetRequiredService<ICotDbManager>(), files, sql, dir);
    }

    [Fact]
    public async Task Create_writes_the_rows_in_monetdb_bulk_load_layout_and_copies_them_in()
    {
        var (manager, files, sql, dir) = Manager();
        var key = Guid.NewGuid();
        var data = new RowBasedData
        {
            Columns = new[]
            {
                ("region", CotColumnLogicalDataType.Text, null, CotColumnDataVizAIHint.None),
                ("amount", CotColumnLogicalDataType.Number, null, CotColumnDataVizAIHint.None),
                ("paid", CotColumnLogicalDataType.Boolean, (bool?)null, CotColumnDataVizAIHint.None),
            },
            Rows = new[] { new object[] { "North", 20.0, true }, new object[] { DBNull.Value, DBNull.Value, DBNull.Value } }
        };

        Assert.Equal(2, await manager.Create(key, data, addSortColumns: true));

        Assert.Equal(3, sql.Sql.Count);
        Assert.Equal("create schema if not exists \"cyravex\";", sql.Sql[0]);
        Assert.Equal($"create table \"cyravex\".\"{key:n}\"(\"_id\" bigint, \"region\" clob, \"amount\" double, \"paid\" tinyint, \"region_sort\" clob);", sql.Sql[1]);
        Assert.StartsWith($"copy binary into \"cyravex\".\"{key:n}\" from ('", sql.Sql[2]);
        // Row ids, then one file per column, then the sort copy of the text column.
        Assert.Equal(5, files.Files.Count);
        Assert.Equal(BitConverter.GetBytes(0L).Concat(BitConverter.GetBytes(1L)), files.Files[0]);
        Assert.Equal("North\0"u8.ToArray().Concat(new byte[] { 0x80, 0 }), files.Files[1]);
        Assert.Equal(BitConverter.GetBytes(20.0).Concat(BitConverter.GetBytes(double.NaN)), files.Files[2]);
        Assert.Equal(new byte[] { 1, 0x80 }, files.Files[3]);
        Assert.Equal(new[] { "t1" }, files.Purged);
        Assert.Empty(Directory.GetFiles(dir));
        Directory.Delete(dir);
    }

    [Fact]
    public async Task A_value_that_does_not_fit_its_column_fails_the_create_with_its_row_and_column()
    {
        var (manager, _, sql, dir) = Manager();
        var data = new RowBasedData
        {
            Columns = new[] { ("amount", CotColumnLogicalDataType.Number, (bool?)null, CotColumnDataVizAIHint.None) },
            Rows = new[] { new object[] { 1.0 }, new object[] { "abc" } }
        };

        var ex = await Assert.ThrowsAsync<CotManagerException>(() => manager.Create(Guid.NewGuid(), data, false));

        Assert.Equal(10138, ex.ErrorCode);
        var inner = Assert.IsType<CotManagerException>(ex.InnerException);
        Assert.Equal(10014, inner.ErrorCode);
        Assert.Equal(1L, inner.Data["RowIndex"]);
        Assert.Equal(0, inner.Data["ColumnIndex"]);
        Assert.DoesNotContain(sql.Sql, s => s.StartsWith("copy"));
        Assert.Empty(Directory.GetFiles(dir));
        Directory.Delete(dir);
    }
}
