using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage;
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Scheduler;
using Grapecity.Enterprise.Server.Scheduler.Contracts;
using Grapecity.Enterprise.Server.Scheduler.Entities;
using Grapecity.Enterprise.Server.Scheduler.Schedule;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Npgsql;
using Server.Tests;
using Xunit;

namespace ServerScheduler.Tests
{
    /// <summary>
    /// The server (096) started as its own process in proxy mode ("ScheduleConfig:Mode" Proxy) and the
    /// scheduler service program (095) beside it on loopback, the server's storage in a database of the
    /// test's own.
    /// </summary>
    public sealed class ServerAndSchedulerService : IAsyncLifetime
    {
        private readonly string _storage = "serverschedule_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private ServiceProvider _services;
        private Process _service;

        public ServerProcess Server { get; private set; }
        public ConcurrentQueue<string> ServiceOutput { get; } = new();
        public int ServicePort { get; } = ServerProcess.FreePort();
        public IStorageSessionFactory Sessions { get; private set; }

        public async Task InitializeAsync()
        {
            Server = await ServerProcess.StartAsync(new Dictionary<string, string>
            {
                ["Storage:ConnectionString"] = ServerProcess.Connection(_storage),
                ["ScheduleConfig:Mode"] = "Proxy",
                ["ScheduleConfig:LocalHost"] = "127.0.0.1",
                ["ScheduleConfig:LocalPort"] = ServerProcess.FreePort().ToString(),
                ["ScheduleConfig:ServerHost"] = "127.0.0.1",
                ["ScheduleConfig:ServerPort"] = ServicePort.ToString(),
                ["ScheduleConfig:LogLevel"] = "WARNING",
                ["SoftDelete:EnableSoftDelete"] = "true",
                ["SoftDelete:RetentionTime"] = "0",
            });
            // The server's storage as its scheduling plug-in keeps it.
            _services = StoredTasks.Storage(ServerProcess.Connection(_storage));
            Sessions = _services.GetRequiredService<IStorageSessionFactory>();
        }

        /// <summary>Starts the scheduler service; the server hands it its stored tasks once it joins.</summary>
        public void StartService()
        {
            var serviceDir = typeof(ServerAndSchedulerService).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .Single(a => a.Key == "SchedulerServiceDirectory").Value;
            var start = new ProcessStartInfo("dotnet", "Belrovan.Scheduler.Service.dll")
            {
                WorkingDirectory = serviceDir,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["ScheduleConfig__Port"] = ServicePort.ToString();
            start.Environment["ScheduleConfig__LogLevel"] = "WARNING";
            start.Environment["Urls"] = "http://127.0.0.1:" + ServerProcess.FreePort();
            _service = Process.Start(start);
            _service.OutputDataReceived += (_, e) => { if (e.Data != null) ServiceOutput.Enqueue(e.Data); };
            _service.ErrorDataReceived += (_, e) => { if (e.Data != null) ServiceOutput.Enqueue(e.Data); };
            _service.BeginOutputReadLine();
            _service.BeginErrorReadLine();
        }

        public async Task DisposeAsync()
        {
            if (_service != null)
            {
                _service.StandardInput.WriteLine("q");
                if (!_service.WaitForExit(15000))
                {
                    _service.Kill(true);
                }
                _service.Dispose();
            }
            await Server.DisposeAsync();
            await _services.DisposeAsync();
            NpgsqlConnection.ClearAllPools();
            await using var admin = new NpgsqlConnection(ServerProcess.Admin);
            await admin.OpenAsync();
            await new NpgsqlCommand($"drop database if exists {_storage} with (force)", admin).ExecuteNonQueryAsync();
        }
    }

    public class SchedulerServiceTests : IClassFixture<ServerAndSchedulerService>
    {
        private readonly ServerAndSchedulerService _host;

        public SchedulerServiceTests(ServerAndSchedulerService host)
        {
            _host = host;
        }

        [Fact]
        public async Task StoredTaskIsHandedToTheSchedulerServiceFiresOnTimeAndTheServerRecordsItsRun()
        {
            var at = DateTime.UtcNow.AddSeconds(15);
            var taskId = StoredTasks.AddCleanupTask(_host.Sessions, at);
            _host.StartService();

            var run = await StoredTasks.WaitRun(_host.Sessions, taskId,
                () => string.Join("\n", _host.ServiceOutput.TakeLast(20).Concat(_host.Server.Output.Where(l => l.Contains("ERR") || l.Contains("task")).TakeLast(20))));
            Assert.True(run.Succeeded, run.Message);
            Assert.True(run.ExecutionTime >= at.AddMilliseconds(-500), $"ran at {run.ExecutionTime:o}, due {at:o}");
            Assert.True(run.ExecutionTime < at.AddSeconds(10), $"ran at {run.ExecutionTime:o}, due {at:o}");
        }
    }

    internal static class StoredTasks
    {
        /// <summary>The server's own internal schedule (soft-deleted documents cleanup), once at the given time.</summary>
        public static string AddCleanupTask(IStorageSessionFactory sessions, DateTime at)
        {
            var info = JsonConvert.DeserializeObject<ScheduledTaskInfoDTO>(
                "{\"DocumentId\":\"doc-cleanup\",\"InternalScheduleKey\":\"SoftDeletedCleanup\",\"IsActive\":true," +
                "\"Task\":{\"TaskType\":\"InternalSchedule\",\"Payload\":\"{}\",\"UserDetails\":{\"Id\":\"admin\",\"Name\":\"admin\"}}," +
                "\"Trigger\":{\"Once\":\"" + at.ToString("o") + "\"}}");
            var entity = new ScheduledTaskEntity();
            entity.SetData(info);
            using var session = sessions.OpenSession(Users.LocalAdmin);
            var taskId = session.Add(entity).Id;
            session.ApplyChanges();
            return taskId;
        }

        /// <summary>The run the server recorded for the task.</summary>
        public static async Task<TaskHistoryDTO> WaitRun(IStorageSessionFactory sessions, string taskId, Func<string> log)
        {
            for (var i = 0; i < 300; i++)
            {
                await Task.Delay(200);
                using var read = sessions.OpenSession(Users.LocalAdmin);
                var history = read.Query<TaskHistoryEntity>().Where(h => h.Value.TaskId == taskId).ToList().FirstOrDefault()?.Value;
                if (history != null)
                {
                    return history.GetData();
                }
            }
            Assert.Fail("no run recorded\n" + log());
            return null;
        }

        public static ServiceProvider Storage(string connectionString)
        {
            var plugin = new SchedulerPlugin();
            var services = new ServiceCollection();
            services.AddLogging();
            services.AddStorageServices(
                dataStore: (_, c) => c.UseDataStore(StorageEngineDatabaseType.Postgres, connectionString),
                dataPlugin: (_, c) => c.AddPlugin(new StorageDataPluginConfigItem { PluginName = plugin.Key, Version = plugin.DataModelVersion, DataModels = plugin.StorageCollections.ToArray() }),
                userProvider: (_, c) => c.SetUserProvider(_ => Users.LocalAdmin),
                executeSession: (_, c) => c.UseAlternativeReadPermission(Operations.Execute));
            return services.BuildServiceProvider();
        }
    }

    /// <summary>
    /// The server started in its default in-process mode on a storage database that already holds a
    /// task of its scheduling plug-in: the schedule service inside the server takes it on start.
    /// </summary>
    public sealed class InProcessServer : IAsyncLifetime
    {
        private readonly string _storage = "serverinproc_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private ServiceProvider _services;

        public ServerProcess Server { get; private set; }
        public IStorageSessionFactory Sessions { get; private set; }
        // The server skips a stored one-time task whose time has passed when it synchronizes on
        // start (094 TaskStoreSyncAdapter.CheckOutdated), so the task falls due well after a slow start.
        public DateTime Due { get; } = DateTime.UtcNow.AddSeconds(45);
        public string TaskId { get; private set; }

        public async Task InitializeAsync()
        {
            _services = StoredTasks.Storage(ServerProcess.Connection(_storage));
            Sessions = _services.GetRequiredService<IStorageSessionFactory>();
            TaskId = StoredTasks.AddCleanupTask(Sessions, Due);
            Server = await ServerProcess.StartAsync(new Dictionary<string, string>
            {
                ["Storage:ConnectionString"] = ServerProcess.Connection(_storage),
                ["SoftDelete:EnableSoftDelete"] = "true",
                ["SoftDelete:RetentionTime"] = "0",
            });
        }

        public async Task DisposeAsync()
        {
            if (Server != null)
            {
                await Server.DisposeAsync();
            }
            await _services.DisposeAsync();
            NpgsqlConnection.ClearAllPools();
            await using var admin = new NpgsqlConnection(ServerProcess.Admin);
            await admin.OpenAsync();
            await new NpgsqlCommand($"drop database if exists {_storage} with (force)", admin).ExecuteNonQueryAsync();
        }
    }

    public class InProcessSchedulerTests : IClassFixture<InProcessServer>
    {
        private readonly InProcessServer _host;

        public InProcessSchedulerTests(InProcessServer host)
        {
            _host = host;
        }

        [Fact]
        public async Task StoredTaskFiresOnTimeInsideTheServer()
        {
            var run = await StoredTasks.WaitRun(_host.Sessions, _host.TaskId,
                () => string.Join("\n", _host.Server.Output.Where(l => l.Contains("ERR") || l.Contains("task")).TakeLast(30)));
            Assert.True(run.Succeeded, run.Message);
            Assert.True(run.ExecutionTime >= _host.Due.AddMilliseconds(-500), $"ran at {run.ExecutionTime:o}, due {_host.Due:o}");
            Assert.True(run.ExecutionTime < _host.Due.AddSeconds(10), $"ran at {run.ExecutionTime:o}, due {_host.Due:o}");
        }
    }
}
