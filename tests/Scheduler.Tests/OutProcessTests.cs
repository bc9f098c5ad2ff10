using System.Collections.Concurrent;
using System.Diagnostics;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Scheduler.Proxy;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Scheduler.Tests;

/// <summary>
/// The scheduler service program (095) in its own process, OutProcess mode, and this process as
/// the server's proxy node joining its cluster on loopback.
/// </summary>
[Collection("scheduler")]
public class OutProcessTests
{
    [Fact]
    public async Task ServiceProgram_FiresJobScheduledThroughProxy_AndRunsItsTaskOnTheProxy()
    {
        int servicePort = SchedulerFixture.FreePort(), proxyPort = SchedulerFixture.FreePort();
        var serviceDir = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../095_BelrovanSchedulerService",
            Path.GetRelativePath(Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../..")), AppContext.BaseDirectory)));
        var start = new ProcessStartInfo("dotnet", "Belrovan.Scheduler.Service.dll")
        {
            WorkingDirectory = serviceDir,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.Environment["ScheduleConfig__Port"] = servicePort.ToString();
        start.Environment["Urls"] = "http://127.0.0.1:" + SchedulerFixture.FreePort();
        using var service = Process.Start(start)!;
        var output = new ConcurrentQueue<string>();
        service.OutputDataReceived += (_, e) => { if (e.Data != null) output.Enqueue(e.Data); };
        service.ErrorDataReceived += (_, e) => { if (e.Data != null) output.Enqueue(e.Data); };
        service.BeginOutputReadLine();
        service.BeginErrorReadLine();

        var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["ScheduleConfig:LocalHost"] = "127.0.0.1",
            ["ScheduleConfig:LocalPort"] = proxyPort.ToString(),
            ["ScheduleConfig:ServerHost"] = "127.0.0.1",
            ["ScheduleConfig:ServerPort"] = servicePort.ToString(),
            ["ScheduleConfig:LogLevel"] = "WARNING",
        }).Build();
        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(config);
        services.AddLogging();
        services.AddScheduleServiceProxy(config);
        services.RegisterScheduleTaskProcessor(TaskProcessorRegistry.RegisterLocalProcessor<RecordingLocalProcessor>("proxy-local", ProxyLocalTask.Instance));
        using var provider = services.BuildServiceProvider();
        var schedule = provider.GetRequiredService<IScheduleService>();
        var quartz = provider.GetRequiredService<IQuartzScheduler>();
        var fired = new TaskCompletionSource<TaskResult>(TaskCreationOptions.RunContinuationsAsynchronously);
        var id = "remote-" + Guid.NewGuid().ToString("N");
        JobExecute handler = async (taskId, taskInfo, jobId) =>
        {
            if (jobId != id)
                return;
            var result = await schedule.Schedule(new ScheduleTask
            {
                Type = ProxyLocalTask.Instance,
                Payload = new Dictionary<string, object> { ["text"] = "proxy " + taskId }
            });
            fired.TrySetResult(result);
        };
        quartz.QuartzEvent.Execute += handler;
        using var stop = new CancellationTokenSource();
        try
        {
            schedule.RegisterStop(stop.Token);
            schedule.Start();

            var at = DateTime.Now.AddSeconds(3);
            using var joined = new CancellationTokenSource(TimeSpan.FromSeconds(60));
            while (true)
            {
                try
                {
                    await quartz.ScheduleOnceAsync(id, new Dictionary<string, string> { ["taskId"] = id, ["taskInfo"] = "{}" }, new JobMeta(), at);
                    break;
                }
                catch (Exception) when (!joined.IsCancellationRequested)
                {
                    await Task.Delay(500);
                }
            }

            var done = await fired.Task.WaitAsync(TimeSpan.FromSeconds(60));
            Assert.True(DateTime.Now >= at);
            Assert.True(done.Succeeded, string.Join("; ", done.Errors?.Select(e => e.Message) ?? []));
            Assert.Equal("proxy " + id, done.Result["echo"]?.ToString());
        }
        catch (Exception e)
        {
            throw new Exception(string.Join("\n", output.TakeLast(40)), e);
        }
        finally
        {
            quartz.QuartzEvent.Execute -= handler;
            stop.Cancel();
            service.StandardInput.WriteLine("q");
            if (!service.WaitForExit(15000))
                service.Kill(true);
        }
    }
}

public sealed class ProxyLocalTask : Grapecity.Enterprise.Scheduler.Facade.Models.TaskType
{
    public override string UniqueType => "test-proxy-local-task";
    public static ProxyLocalTask Instance { get; } = new();
}
