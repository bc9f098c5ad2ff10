using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage;
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.ServiceRegistration.Schedule;
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Schedule;
using Grapecity.Enterprise.Scheduler.Schedule;
using Grapecity.Enterprise.Server.Scheduler;
using Grapecity.Enterprise.Server.Scheduler.Entities;
using Grapecity.Enterprise.Server.Scheduler.Execution;
using Grapecity.Enterprise.Server.Scheduler.Schedule;
using Grapecity.Enterprise.Server.Scheduler.Utilities;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Npgsql;
using Xunit;

namespace ServerScheduler.Tests
{
    public sealed class EchoTask : Grapecity.Enterprise.Scheduler.Facade.Models.TaskType
    {
        public override string UniqueType => "server-scheduler-test-echo";
        public static EchoTask Instance { get; } = new();
    }

    /// <summary>Local processor: records the payload text and the document it ran for.</summary>
    public sealed class EchoProcessor : ILocalTaskProcessor
    {
        public static readonly ConcurrentQueue<(string documentId, string text)> Runs = new();

        public Task<TaskResponseMessage> ProcessAsync(TaskRequestMessage task, CancellationToken token)
        {
            var text = task.Payload?["text"]?.ToString();
            Runs.Enqueue((task.DocumentId, text));
            return Task.FromResult(text == "fail"
                ? task.CreateFailResponse(new TaskError { Message = "echo refused" })
                : task.CreateSuccessResponse());
        }

        public Task<IReadResultDirective> GetResult(TaskRequestMessage task, TaskResponseMessage response, CancellationToken token)
            => Task.FromResult<IReadResultDirective>(NullResultDirective.Instance);

        public Task HandleComplete(TaskResponseMessage result) => Task.CompletedTask;

        public void Dispose() { }
    }

    /// <summary>
    /// The plug-in joined as the server joins it (ConfigureServices, Configure), its collections in a
    /// storage database of its own in the local PostgreSQL, the scheduler running in the process.
    /// </summary>
    public sealed class SchedulerHost : IAsyncLifetime
    {
        private const string Admin = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres";
        private readonly string _database = "serverscheduler_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private readonly CancellationTokenSource _stop = new();
        private ServiceProvider _services;

        public IStorageSessionFactory Sessions { get; private set; }
        public TaskExecutionService Execution { get; private set; }
        public IQuartzScheduler Quartz { get; private set; }

        public Task InitializeAsync()
        {
            var connectionString = new NpgsqlConnectionStringBuilder(Admin) { Database = _database }.ConnectionString;
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["ScheduleConfig:Mode"] = "InProcess",
                ["ScheduleConfig:HostName"] = "127.0.0.1",
                ["ScheduleConfig:Port"] = "52194",
                ["ScheduleConfig:LogLevel"] = "WARNING",
            }).Build();
            var plugin = new SchedulerPlugin();
            var services = new ServiceCollection();
            services.AddSingleton<IConfiguration>(configuration);
            services.AddLogging();
            services.AddDataProtection();
            services.AddStorageServices(
                dataStore: (_, c) => c.UseDataStore(StorageEngineDatabaseType.Postgres, connectionString),
                dataPlugin: (_, c) => c.AddPlugin(new StorageDataPluginConfigItem { PluginName = plugin.Key, Version = 1, DataModels = plugin.StorageCollections.ToArray() }),
                userProvider: (_, c) => c.SetUserProvider(_ => Users.LocalAdmin),
                executeSession: (_, c) => c.UseAlternativeReadPermission(Operations.Execute));
            services.AddScheduleService(configuration);
            services.RegisterScheduleTaskProcessor(TaskProcessorRegistry.RegisterLocalProcessor<EchoProcessor>("server-scheduler-test-echo", EchoTask.Instance));
            plugin.ConfigureServices(services, configuration);
            _services = services.BuildServiceProvider();
            Sessions = _services.GetRequiredService<IStorageSessionFactory>();
            Quartz = _services.GetRequiredService<IQuartzScheduler>();
            Execution = _services.GetRequiredService<TaskExecutionService>();
            plugin.Configure(Sessions, Quartz, Execution, _services.GetRequiredService<ILogger<SchedulerPlugin>>());
            var schedule = _services.GetRequiredService<IScheduleService>();
            schedule.RegisterStop(_stop.Token);
            schedule.Start();
            return Task.CompletedTask;
        }

        public async Task DisposeAsync()
        {
            _stop.Cancel();
            await _services.DisposeAsync();
            NpgsqlConnection.ClearAllPools();
            await using var admin = new NpgsqlConnection(Admin);
            await admin.OpenAsync();
            await new NpgsqlCommand($"drop database if exists {_database} with (force)", admin).ExecuteNonQueryAsync();
        }
    }

    public class SchedulerPluginTests : IClassFixture<SchedulerHost>
    {
        private readonly SchedulerHost _host;

        public SchedulerPluginTests(SchedulerHost host)
        {
            _host = host;
        }

        /// <summary>A task in the shape the data-monitoring plug-in writes.</summary>
        private static ScheduledTaskInfoDTO Parse(string documentId, string text, string trigger)
            => JsonConvert.DeserializeObject<ScheduledTaskInfoDTO>(
                "{\"DocumentId\":\"" + documentId + "\",\"InternalScheduleKey\":\"server-scheduler-test-echo\",\"IsActive\":true," +
                "\"Task\":{\"TaskType\":\"InternalSchedule\",\"Payload\":\"{\\\"text\\\":\\\"" + text + "\\\"}\"," +
                "\"UserDetails\":{\"Id\":\"admin\",\"Name\":\"admin\",\"EncryptedRefreshToken\":null,\"CreatedByIntegration\":false}}," +
                "\"Trigger\":" + trigger + "}");

        private static async Task<List<(string documentId, string text)>> WaitRuns(string documentId, int count)
        {
            for (var i = 0; i < 100; i++)
            {
                var runs = EchoProcessor.Runs.Where(r => r.documentId == documentId).ToList();
                if (runs.Count >= count)
                {
                    return runs;
                }
                await Task.Delay(200);
            }
            return EchoProcessor.Runs.Where(r => r.documentId == documentId).ToList();
        }

        [Fact]
        public async Task StoredTaskFiresOnTimeRunsItsProcessorAndRecordsTheResult()
        {
            var at = DateTime.UtcNow.AddSeconds(3);
            var info = Parse("doc-once", "hello", "{\"Once\":\"" + at.ToString("o") + "\"}").ValidInstance();
            using var session = _host.Sessions.OpenSession(Users.LocalAdmin);
            var added = await TaskStoreSyncAdapter.AddTask(info, session, _host.Execution);
            session.ApplyChanges();

            var runs = await WaitRuns("doc-once", 1);
            Assert.Equal(new[] { ("doc-once", "hello") }, runs);
            Assert.True(DateTime.UtcNow >= at);

            TaskHistoryRef history = null;
            for (var i = 0; i < 50 && history == null; i++)
            {
                using var read = _host.Sessions.OpenSession(Users.LocalAdmin);
                history = read.GetTaskHistories(new[] { added.Id }).FirstOrDefault();
                if (history == null) await Task.Delay(100);
            }
            Assert.NotNull(history);
            Assert.True(history.Value.GetData().Succeeded);
        }

        [Fact]
        public async Task RecurringTaskIsListedByDocumentAndGoneAfterRemoval()
        {
            var info = Parse("doc-recurring", "tick", "{\"Pattern\":{\"StartDate\":\"2020-01-01T00:00:00Z\",\"Patterns\":[\"0 0 3 * * ?\"],\"TimeZoneId\":\"UTC\"}}").ValidInstance();
            using var session = _host.Sessions.OpenSession(Users.LocalAdmin);
            var added = await TaskStoreSyncAdapter.AddTask(info, session, _host.Execution);
            session.ApplyChanges();

            var listed = await _host.Execution.GetExternalTaskList("doc-recurring");
            Assert.Equal(added.Id, Assert.Single(listed).TaskId);
            Assert.NotNull(await _host.Execution.GetNextRunTime(added.Id, "0 0 3 * * ?", null, "UTC"));

            await TaskStoreSyncAdapter.RemoveTask(added.Id, session, _host.Execution);
            session.ApplyChanges();
            Assert.Empty(await _host.Execution.GetExternalTaskList("doc-recurring"));
            Assert.Empty(session.GetScheduledTasks(new[] { "doc-recurring" }));
        }

        [Fact]
        public async Task OutdatedTaskIsRefusedAndInvalidDataHasNoInstance()
        {
            var past = Parse("doc-past", "late", "{\"Once\":\"2001-01-01T00:00:00Z\"}").ValidInstance();
            using var session = _host.Sessions.OpenSession(Users.LocalAdmin);
            await Assert.ThrowsAsync<ArgumentException>(() => TaskStoreSyncAdapter.AddTask(past, session, _host.Execution));

            Assert.Null(Parse("doc-bad", "x", "{\"Pattern\":{\"Patterns\":[]}}").ValidInstance());
            var noKey = Parse("doc-bad", "x", "{}");
            noKey.InternalScheduleKey = null;
            Assert.Null(noKey.ValidInstance());
        }

        [Fact]
        public async Task StoredTasksAreHandedToTheSchedulerWhenItRebuildsItsJobs()
        {
            var info = Parse("doc-sync", "sync", "{\"Pattern\":{\"StartDate\":\"2020-01-01T00:00:00Z\",\"Patterns\":[\"0 0 4 * * ?\"],\"TimeZoneId\":\"UTC\"}}").ValidInstance();
            using var session = _host.Sessions.OpenSession(Users.LocalAdmin);
            var added = await TaskStoreSyncAdapter.AddTask(info, session, _host.Execution);
            session.ApplyChanges();

            var tasks = TaskStoreSyncAdapter.GetExecutableTasks(session, null);
            var task = Assert.Single(tasks, t => t.TaskId == added.Id);
            Assert.Equal(Grapecity.Enterprise.Scheduler.Facade.Models.Quartz.TriggerType.Recurring, task.TriggerType);
            Assert.Equal("0 0 4 * * ?", task.TriggerArguments[0][0].ToString());
        }
    }
}
