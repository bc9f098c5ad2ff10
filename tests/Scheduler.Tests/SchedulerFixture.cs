using System.Collections.Concurrent;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Worker;
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Worker;
using Grapecity.Enterprise.Scheduler.Schedule;
using Grapecity.Enterprise.Scheduler.Worker;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Scheduler.Tests;

public sealed class LocalTestTask : TaskType
{
    public override string UniqueType => "test-local-task";
    public static LocalTestTask Instance { get; } = new();
}

public sealed class WorkerTestTask : TaskType
{
    public override string UniqueType => "test-worker-task";
    public static WorkerTestTask Instance { get; } = new();
}

public sealed class StreamTestTask : TaskType
{
    public override string UniqueType => "test-stream-task";
    public static StreamTestTask Instance { get; } = new();
}

/// <summary>Schedule-side processor whose result is the stream the runner sends.</summary>
public sealed class StreamWorkerProcessor : IWorkerTaskProcessor
{
    public bool NeedValidation => false;

    public Task<IReadResultDirective> ReadResultFromStream(TaskResponseMessage result, Stream stream, CancellationToken token, Action<string> progress)
        => Task.FromResult<IReadResultDirective>(new Grapecity.Enterprise.Scheduler.Facade.Models.ReadStreamDirective.RawStreamResultDirective(stream, false));

    public void Dispose() { }
}

/// <summary>Runner whose result is written to a stream.</summary>
public sealed class StreamRunner : IWorkerTaskRunner, ISupportStreams
{
    private string _text;

    public Task<TaskResponseMessage> RunAsync(TaskSimpleRequestMessage task, CancellationToken token)
    {
        _text = task.Payload["text"].ToString();
        return Task.FromResult(task.CreateSuccessResponse());
    }

    public Task ResponseTo(Stream stream, CancellationToken token)
        => stream.WriteAsync(System.Text.Encoding.UTF8.GetBytes("streamed " + _text), token).AsTask();

    public void Dispose() { }
}

/// <summary>Result consumer: keeps the text of each streamed result by task id.</summary>
public sealed class RecordingConsumer : Grapecity.Enterprise.Scheduler.Facade.TaskListener.IConsumeResult
{
    public readonly ConcurrentDictionary<string, string> Results = new();

    public string Name => "test-consumer";

    public bool Support(Grapecity.Enterprise.Scheduler.Facade.Context.IExecutionContext context, TaskResponseMessage response) => true;

    public async Task ReadResult(Grapecity.Enterprise.Scheduler.Facade.Context.IExecutionContext context, TaskResponseMessage response, Stream stream, CancellationToken token)
        => Results[response.TaskID] = await new StreamReader(stream).ReadToEndAsync(token);
}

/// <summary>Local processor: records the payload it ran with.</summary>
public sealed class RecordingLocalProcessor : ILocalTaskProcessor
{
    public static readonly ConcurrentQueue<string> Runs = new();

    public Task<TaskResponseMessage> ProcessAsync(TaskRequestMessage task, CancellationToken token)
    {
        var text = task.Payload?["text"]?.ToString();
        Runs.Enqueue(text);
        var response = task.CreateSuccessResponse();
        response.Result["echo"] = text;
        return Task.FromResult(response);
    }

    public Task<IReadResultDirective> GetResult(TaskRequestMessage task, TaskResponseMessage response, CancellationToken token)
        => Task.FromResult<IReadResultDirective>(NullResultDirective.Instance);

    public Task HandleComplete(TaskResponseMessage result) => Task.CompletedTask;

    public void Dispose() { }
}

/// <summary>Schedule-side processor of the worker task.</summary>
public sealed class TestWorkerProcessor : IWorkerTaskProcessor
{
    public bool NeedValidation => false;

    public Task<IReadResultDirective> ReadResultFromStream(TaskResponseMessage result, Stream stream, CancellationToken token, Action<string> progress)
        => Task.FromResult<IReadResultDirective>(NullResultDirective.Instance);

    public void Dispose() { }
}

/// <summary>Runner on the worker node: upper-cases the payload text, or fails on "fail".</summary>
public sealed class UpperCaseRunner : IWorkerTaskRunner
{
    public Task<TaskResponseMessage> RunAsync(TaskSimpleRequestMessage task, CancellationToken token)
    {
        var text = task.Payload["text"].ToString();
        if (text == "fail")
            return Task.FromResult(task.CreateFailResponse(new TaskError { Message = "runner refused" }));
        var response = task.CreateSuccessResponse();
        response.Result["upper"] = text.ToUpperInvariant();
        response.Result["node"] = Environment.MachineName;
        return Task.FromResult(response);
    }

    public void Dispose() { }
}

/// <summary>
/// One in-process schedule service and one worker node joined to it on loopback, shared by the
/// tests. Fired quartz jobs are routed by job id to the waiting test.
/// </summary>
public sealed class SchedulerFixture : IDisposable
{
    public static readonly int ServicePort = FreePort();
    public static readonly int WorkerPort = FreePort();

    public static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private readonly ServiceProvider _service;
    private readonly ServiceProvider _worker;
    private readonly CancellationTokenSource _stop = new();

    public IScheduleService Schedule { get; }
    public IConfiguration ServiceConfig { get; }
    public IQuartzScheduler Quartz { get; }
    public RecordingConsumer Consumer { get; } = new();
    public ConcurrentDictionary<string, ConcurrentQueue<(DateTime time, string taskId, string taskInfo)>> Fired { get; } = new();

    public SchedulerFixture()
    {
        var serviceConfig = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["ScheduleConfig:Mode"] = "InProcess",
            ["ScheduleConfig:HostName"] = "127.0.0.1",
            ["ScheduleConfig:Port"] = ServicePort.ToString(),
            ["ScheduleConfig:LogLevel"] = "WARNING",
        }).Build();
        ServiceConfig = serviceConfig;
        var services = new ServiceCollection();
        services.AddSingleton<IConfiguration>(serviceConfig);
        services.AddLogging();
        services.AddScheduleService(serviceConfig);
        services.RegisterScheduleTaskProcessor(TaskProcessorRegistry.RegisterLocalProcessor<RecordingLocalProcessor>("test-local", LocalTestTask.Instance));
        services.RegisterScheduleTaskProcessor(TaskProcessorRegistry.RegisterWorkerProcessor<TestWorkerProcessor>("test-worker", WorkerTestTask.Instance));
        services.RegisterScheduleTaskProcessor(TaskProcessorRegistry.RegisterWorkerProcessor<StreamWorkerProcessor>("test-stream", StreamTestTask.Instance));
        _service = services.BuildServiceProvider();
        Schedule = _service.GetRequiredService<IScheduleService>();
        Quartz = _service.GetRequiredService<IQuartzScheduler>();
        Quartz.QuartzEvent.Execute += async (taskId, taskInfo, jobId) =>
        {
            Fired.GetOrAdd(jobId, _ => new()).Enqueue((DateTime.Now, taskId, taskInfo));
            // A fired job hands its task to the scheduler, as the server's handlers do.
            var task = new Grapecity.Enterprise.Scheduler.Facade.Models.Schedule.ScheduleTask
            {
                Type = LocalTestTask.Instance,
                Payload = new Dictionary<string, object> { ["text"] = taskInfo }
            };
            await Schedule.Schedule(task);
        };
        Schedule.AddConsumeResult(Consumer, t => t.Type == StreamTestTask.Instance);
        Schedule.RegisterStop(_stop.Token);
        Schedule.Start();

        var workerConfig = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["WorkerConfig:LocalHost"] = "127.0.0.1",
            ["WorkerConfig:LocalPort"] = WorkerPort.ToString(),
            ["WorkerConfig:ServerHost"] = "127.0.0.1",
            ["WorkerConfig:ServerPort"] = ServicePort.ToString(),
            ["WorkerConfig:LogLevel"] = "WARNING",
            ["WorkerConfig:Identities:0"] = "test-worker",
            ["WorkerConfig:Identities:1"] = "test-stream",
        }).Build();
        var workerServices = new ServiceCollection();
        workerServices.AddSingleton<IConfiguration>(workerConfig);
        workerServices.AddLogging();
        workerServices.AddScheduleWorker(workerConfig)
            .RegisterWorkerTaskRunner(TaskRunnerRegistry.RegisterRunner<UpperCaseRunner>("test-worker", WorkerTestTask.Instance))
            .RegisterWorkerTaskRunner(TaskRunnerRegistry.RegisterRunner<StreamRunner>("test-stream", StreamTestTask.Instance));
        _worker = workerServices.BuildServiceProvider();
        var worker = _worker.GetRequiredService<IScheduleWorker>();
        worker.RegisterStop(_stop.Token);
        worker.Start();
    }

    public async Task<(DateTime time, string taskId, string taskInfo)> WaitFired(string jobId, int count = 1, int seconds = 20)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < until)
        {
            if (Fired.TryGetValue(jobId, out var q) && q.Count >= count)
                return q.ElementAt(count - 1);
            await Task.Delay(100);
        }
        throw new TimeoutException($"job {jobId} did not fire {count} time(s)");
    }

    public int FiredCount(string jobId) => Fired.TryGetValue(jobId, out var q) ? q.Count : 0;

    public void Dispose()
    {
        _stop.Cancel();
        _worker.Dispose();
        _service.Dispose();
    }
}

[CollectionDefinition("scheduler")]
public class SchedulerCollection : ICollectionFixture<SchedulerFixture>
{
}
