using Akka.Actor;
using App.Metrics;
using Microsoft.Extensions.DependencyInjection;
using ServiceMonitor.Actors.Remote;
using ServiceMonitor.Services;
using ServiceMonitor.Utils;
using SharedMessages.Actors.ErrorCode;
using SharedMessages.Actors.SerializationData;
using SharedMessages.Metrics;
using Xunit;

namespace ServiceMonitor.Tests;

public class MetricsAndNodeApiTests
{
    /// <summary>
    /// Samples are kept as one-minute rows; on every fifth second the 15-minute row takes the mean
    /// of the samples before it.
    /// </summary>
    [Fact]
    public void Stores_samples_in_sqlite_and_averages_them_every_five_seconds()
    {
        var provider = new ServiceCollection()
            .AddSingleton<IMetrics>(new MetricsBuilder().Configuration.Configure(o => o.DefaultContextLabel = "servicesMetrics").Build())
            .AddSingleton<INodeDao, DefaultNodeDao_JsonImpl>()
            .BuildServiceProvider();
        var storage = new SqliteMetricsStorageService(provider);
        var nodeId = Guid.NewGuid().ToString();
        var now = DateTime.Now;
        var aligned = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond)).AddSeconds(-(now.Second % 5));
        try
        {
            storage.UpdateMetrics(new MetricsData(nodeId, new List<ServiceMetrics> { new ServiceMetrics("Server", aligned.AddSeconds(-2), 12.5, 40) }), MetricHistogramType.Min_1);
            storage.UpdateMetrics(new MetricsData(nodeId, new List<ServiceMetrics> { new ServiceMetrics("Server", aligned, 30, 50) }), MetricHistogramType.Min_1);

            var minute = storage.GetMetricsByNodeId(MetricHistogramType.Min_1, nodeId)[nodeId]["Server"];
            Assert.Equal(new[] { 12.5, 30.0 }, minute.Select(m => m.CpuUsage));
            var quarter = storage.GetMetricsByNodeId(MetricHistogramType.Min_15, nodeId)[nodeId]["Server"];
            Assert.Equal(12.5, Assert.Single(quarter).CpuUsage, 3);
        }
        finally
        {
            storage.StopClearData();
        }
    }

    /// <summary>
    /// A service first seen on an aligned second has no mean yet; the other services' 15-minute
    /// rows of that second are still written.
    /// </summary>
    [Fact]
    public void A_service_new_on_an_aligned_second_keeps_the_other_services_rows()
    {
        var provider = new ServiceCollection()
            .AddSingleton<IMetrics>(new MetricsBuilder().Configuration.Configure(o => o.DefaultContextLabel = "servicesMetrics").Build())
            .AddSingleton<INodeDao, DefaultNodeDao_JsonImpl>()
            .BuildServiceProvider();
        var storage = new SqliteMetricsStorageService(provider);
        var nodeId = Guid.NewGuid().ToString();
        var now = DateTime.Now;
        var aligned = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond)).AddSeconds(-(now.Second % 5));
        try
        {
            storage.UpdateMetrics(new MetricsData(nodeId, new List<ServiceMetrics> { new ServiceMetrics("Server", aligned.AddSeconds(-2), 12.5, 40) }), MetricHistogramType.Min_1);
            storage.UpdateMetrics(new MetricsData(nodeId, new List<ServiceMetrics> { new ServiceMetrics("Scheduler", aligned, 5, 10), new ServiceMetrics("Server", aligned, 30, 50) }), MetricHistogramType.Min_1);

            var quarter = storage.GetMetricsByNodeId(MetricHistogramType.Min_15, nodeId)[nodeId]["Server"];
            Assert.Equal(12.5, Assert.Single(quarter).CpuUsage, 3);
        }
        finally
        {
            storage.StopClearData();
        }
    }

    /// <summary>The server's version list gives the report and dataset plugins the dates of their own files.</summary>
    [Fact]
    public void Server_versions_read_each_plugin_from_its_own_file()
    {
        var plugins = Path.Combine(AppContext.BaseDirectory, "..", "Plugins");
        foreach (var (file, year) in new[] { ("Reporting/Belrovan.Reporting.Plugin.dll", 2020), ("Dataset/Belrovan.Dataset.Plugin.dll", 2021) })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(plugins, file)));
            File.WriteAllText(Path.Combine(plugins, file), "");
            File.SetLastWriteTime(Path.Combine(plugins, file), new DateTime(year, 1, 1));
        }
        try
        {
            var infos = AssemblyUtils.GetAssemblyInfos(new List<DownloadableModuleName> { DownloadableModuleName.Server });
            Assert.Equal(new DateTime(2020, 1, 1), infos.Single(i => i.Module == DownloadableModuleName.ServicePluginReportScreen).LastModifyDate);
            Assert.Equal(new DateTime(2021, 1, 1), infos.Single(i => i.Module == DownloadableModuleName.ServicePluginDataSet).LastModifyDate);
        }
        finally
        {
            Directory.Delete(plugins, true);
        }
    }

    [Fact]
    public async Task Node_api_refuses_a_caller_whose_secret_is_not_the_servers()
    {
        var path = Path.Combine(Path.GetTempPath(), $"nodes_{Guid.NewGuid():N}.json");
        File.WriteAllText(path, "[{\"Id\":\"1\",\"Name\":\"vm\",\"Role\":\"primary\",\"Secret\":\"primary-secret\"}]");
        var previous = DefaultNodeDao_JsonImpl.FilePath;
        DefaultNodeDao_JsonImpl.FilePath = path;
        using var system = ActorSystem.Create("test");
        try
        {
            var gateway = system.ActorOf(NodeManagerWrapperActor.CreateProps(new DefaultNodeDao_JsonImpl()));
            var result = await gateway.Ask<Result<NodeData>>(new GetAgent { Id = "1", Secret = "primary-secret" }, TimeSpan.FromSeconds(10));
            Assert.False(result.Success);
            Assert.Equal(AgentManageMentErrorCode.Invalid_Secret_Key, Assert.Single(result.Errors).ErrorCode);
        }
        finally
        {
            DefaultNodeDao_JsonImpl.FilePath = previous;
            File.Delete(path);
        }
    }
}
