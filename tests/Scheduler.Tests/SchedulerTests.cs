using Grapecity.Enterprise.Scheduler.Common.Exceptions;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;

namespace Scheduler.Tests;

[Collection("scheduler")]
public class SchedulerTests
{
    private readonly SchedulerFixture _fixture;

    public SchedulerTests(SchedulerFixture fixture) => _fixture = fixture;

    private static Dictionary<string, string> Context(string id, string info)
        => new() { ["taskId"] = id, ["taskInfo"] = info };

    [Fact]
    public async Task OnceJob_FiresAtItsTime_AndItsTaskRunsOnTheLocalProcessor()
    {
        var id = "once-" + Guid.NewGuid().ToString("N");
        var at = DateTime.Now.AddSeconds(2);
        await _fixture.Quartz.ScheduleOnceAsync(id, Context(id, "{\"DocumentId\":\"once\"}"), new JobMeta(), at);

        Assert.True(await _fixture.Quartz.CheckExistsAsync(id));
        var fired = await _fixture.WaitFired(id);
        Assert.True(fired.time >= at.AddMilliseconds(-50), $"fired at {fired.time:O}, due {at:O}");
        Assert.Equal(id, fired.taskId);
        await Task.Delay(500);
        Assert.Contains("{\"DocumentId\":\"once\"}", RecordingLocalProcessor.Runs);
        Assert.False(await _fixture.Quartz.CheckExistsAsync(id));
    }

    [Fact]
    public async Task WorkerTask_IsDispatchedToTheWorkerRegisteredForItsType()
    {
        var ok = await ScheduleWorkerTask("abc");
        Assert.True(ok.Succeeded, string.Join("; ", ok.Errors?.Select(e => e.Message) ?? []));
        Assert.Equal("ABC", ok.Result["upper"]?.ToString());
        var info = await _fixture.Schedule.QueryTask(ok.TaskID);
        Assert.Equal(Grapecity.Enterprise.Scheduler.Facade.Models.Schedule.TaskStatus.Finished, info.Status);

        var failed = await ScheduleWorkerTask("fail");
        Assert.False(failed.Succeeded);
        Assert.Equal("runner refused", failed.Errors.Single().Message);

        var workers = await _fixture.Schedule.QueryOneTypeWorker("test-worker");
        Assert.NotEmpty(workers);
        Assert.All(workers, w => Assert.Equal(SchedulerFixture.WorkerPort, w.Url.Port));
    }

    [Fact]
    public async Task WorkerResultStream_ReachesTheResultConsumer()
    {
        var result = await ScheduleWorkerTask("report", StreamTestTask.Instance);
        Assert.True(result.Succeeded, string.Join("; ", result.Errors?.Select(e => e.Message) ?? []));
        Assert.Equal("streamed report", _fixture.Consumer.Results[result.TaskID]);
    }

    [Fact]
    public async Task Dispatcher_KeepsItsWorkers_WhenItsLimitCheckThrows()
    {
        var until = DateTime.Now.AddSeconds(20);
        while ((await _fixture.Schedule.QueryOneTypeWorker("test-worker")).Length == 0 && DateTime.Now < until)
            await Task.Delay(200);
        var before = (await _fixture.Schedule.QueryOneTypeWorker("test-worker")).Length;

        // Not a number: each check of the limit throws inside the dispatcher.
        _fixture.ServiceConfig["server:queue:maxWorkerTasks"] = "five";
        await Task.Delay(6000);
        _fixture.ServiceConfig["server:queue:maxWorkerTasks"] = null;

        Assert.NotEqual(0, before);
        Assert.Equal(before, (await _fixture.Schedule.QueryOneTypeWorker("test-worker")).Length);
        Assert.True((await ScheduleWorkerTask("again")).Succeeded);
    }

    private async Task<TaskResult> ScheduleWorkerTask(string text, Grapecity.Enterprise.Scheduler.Facade.Models.TaskType type = null)
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        return await _fixture.Schedule.Schedule(new ScheduleTask
        {
            Type = type ?? WorkerTestTask.Instance,
            Payload = new Dictionary<string, object> { ["text"] = text }
        }, timeout.Token);
    }

    [Fact]
    public async Task RecurringJob_PausesResumesAndIsDeleted()
    {
        var id = "every-second-" + Guid.NewGuid().ToString("N");
        await _fixture.Quartz.ScheduleRecurringAsync(id, Context(id, "{\"DocumentId\":\"" + id + "\"}"), new JobMeta { DisallowConcurrentExecution = true },
            new[] { "* * * * * ?" }, null, null, null);
        await _fixture.WaitFired(id);

        await _fixture.Quartz.PauseTaskAsync(id, true);
        await Task.Delay(500);
        var paused = _fixture.FiredCount(id);
        await Task.Delay(2500);
        Assert.Equal(paused, _fixture.FiredCount(id));

        await _fixture.Quartz.PauseTaskAsync(id, false);
        await _fixture.WaitFired(id, paused + 1);

        var listed = await _fixture.Quartz.GetQuartzTaskListAsync(id);
        Assert.Equal(id, Assert.Single(listed).TaskId);

        Assert.True(await _fixture.Quartz.RemoveJobAsync(id));
        Assert.False(await _fixture.Quartz.CheckExistsAsync(id));
        Assert.False(await _fixture.Quartz.RemoveJobAsync(id));
    }

    [Fact]
    public async Task BadCronExpression_IsRefused()
    {
        var id = "bad-" + Guid.NewGuid().ToString("N");
        await Assert.ThrowsAsync<QuartzSchedulerException>(() =>
            _fixture.Quartz.ScheduleRecurringAsync(id, Context(id, "{}"), new JobMeta(), new[] { "0 0 12 * * ?", "every day at noon" }, null, null, null));
        Assert.False(await _fixture.Quartz.CheckExistsAsync(id));

        await Assert.ThrowsAsync<QuartzSchedulerException>(() => _fixture.Quartz.PauseTaskAsync(id, true));
    }
}
