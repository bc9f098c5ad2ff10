using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.CotManager.Abstractions;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;
using Grapecity.Enterprise.Server.Dataset.COT;
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Dataset.Tasks
{
    /// <summary>
    /// State of one background dataset task, completed by the task manager when its body ends.
    /// </summary>
    internal class DatasetTaskInfo : IDatasetTaskInfo
    {
        private readonly ConcurrentDictionary<string, string> _extraInfo = new ConcurrentDictionary<string, string>();

        public DatasetTaskInfo(string taskId)
        {
            TaskId = taskId;
            StartTime = DateTime.Now;
            Status = DatasetTaskStatus.Running;
        }

        public string TaskId { get; }
        public DatasetTaskStatus Status { get; set; }
        public string StatusText => Status.ToString();
        public DateTime? StartTime { get; }
        public DateTime? EndTime { get; set; }
        public string ExceptionFullMessage { get; private set; }
        public string ErrorCode { get; private set; }
        public IDictionary Data { get; private set; }
        public List<GcError> GcErrors { get; private set; }
        public bool IsGcException { get; private set; }
        public string InnerExceptionMessage { get; private set; }
        public string ErrorMessageKey { get; private set; }
        public IReadOnlyDictionary<string, string> Context { get; private set; }
        public IReadOnlyDictionary<string, string> ExtraInfo => _extraInfo;

        [JsonIgnore]
        internal Task Task { get; set; }

        public void SetException(Exception exception)
        {
            var ex = exception is AggregateException aggregate ? aggregate.GetBaseException() : exception;
            ExceptionFullMessage = ex.ToString();
            InnerExceptionMessage = ex.InnerException?.Message ?? ex.Data["InnerExceptionMessage"] as string;
            Data = ex.Data;
            if (ex is GcException gcException)
            {
                IsGcException = true;
                GcErrors = gcException.GcErrors;
                ErrorCode = gcException.ErrorCode.ToString();
            }
            if (ex is DatasetPluginException pluginException)
            {
                ErrorMessageKey = pluginException.ErrorMessageKey;
                Context = pluginException.Context;
            }
        }

        public void AddExtraInfo(string key, string value) => _extraInfo[key] = value;
    }

    /// <summary>
    /// Runs dataset tasks in the background and keeps their state by task id. A cached dataset (COT)
    /// is built by a "cot" task on the schedule service, run by a COT worker; its outcome is written
    /// back to the COT directory through the COT state manager.
    /// </summary>
    internal class DatasetTaskManager : IDatasetTaskManager
    {
        private readonly ConcurrentDictionary<string, DatasetTaskInfo> _tasks = new ConcurrentDictionary<string, DatasetTaskInfo>();
        private readonly IServiceProvider _services;
        private readonly ILogger _logger;

        public DatasetTaskManager(IServiceProvider services, ILoggerFactory loggerFactory)
        {
            _services = services;
            _logger = loggerFactory?.CreateLogger<DatasetTaskManager>();
        }

        public IDatasetTaskInfo CreateTask(Func<CancellationToken, Task> action, string overrideTaskId)
        {
            var info = new DatasetTaskInfo(overrideTaskId ?? Guid.NewGuid().ToString());
            _tasks[info.TaskId] = info;
            info.Task = Task.Run(async () =>
            {
                try
                {
                    await action(CancellationToken.None);
                    info.Status = DatasetTaskStatus.Finished;
                }
                catch (OperationCanceledException)
                {
                    info.Status = DatasetTaskStatus.PrimaryTaskUserCancelled;
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "Dataset task {taskId} failed.", info.TaskId);
                    info.SetException(ex);
                    info.Status = DatasetTaskStatus.PrimaryTaskFaulted;
                }
                finally
                {
                    info.EndTime = DateTime.Now;
                }
            });
            return info;
        }

        public async Task DeleteCotAsync(string datasetDocId, IStorageSession docSession)
        {
            var searchEntries = await docSession.Query<CotSearchEntry>().Where(p => p.Value.DatasetId == datasetDocId).AsAsync(docSession).ToListAsync();
            foreach (var searchEntry in searchEntries)
            {
                await docSession.DeleteAsync<CotSearchEntry>(searchEntry.Id);
            }
            var cotKeys = searchEntries.SelectMany(e => new[] { e.Value.CotKey, e.Value.RunningCotKey }).Where(k => !string.IsNullOrEmpty(k)).ToHashSet();
            var cotEntries = await docSession.Query<CotEntry>().Where(p => cotKeys.Contains(p.Value.CotKey)).AsAsync(docSession).ToListAsync();
            foreach (var cotEntry in cotEntries)
            {
                await docSession.DeleteAsync<CotEntry>(cotEntry.Id);
                if (Guid.TryParse(cotEntry.Value.CotKey, out var cotKey))
                {
                    await _services.GetRequiredService<ICotDbManager>().DeleteIfExists(cotKey);
                }
            }
        }

        public IDatasetTaskInfo FindTask(string taskId) => taskId != null && _tasks.TryGetValue(taskId, out var info) ? info : null;

        public IDatasetTaskInfo GetTaskInfo(string taskId) => FindTask(taskId);

        public IReadOnlyList<IDatasetTaskInfo> GetTaskInfoList() => _tasks.Values.ToList();

        public Task<IDatasetTaskInfo> RunCotTaskInWorkerAsync(IServiceProvider globalServices, IUser userCheckingExecutionPermission,
            string datasetDocId, Action<string> audit = null, bool forceUpdate = true, TenantBizModel overwriteTenant = null,
            bool forceOverwriteForIncrementalUpdate = false)
        {
            // The worker reads the dataset rows from the server with the caller's own token.
            var authorization = globalServices.GetService<IHttpContextAccessor>()?.HttpContext?.Request.Headers["Authorization"].FirstOrDefault(h => h.StartsWith("Bearer "));
            var taskId = Guid.NewGuid().ToString();
            return Task.FromResult(CreateTask(async token =>
            {
                var cotStateManager = _services.GetRequiredService<ICotStateManager>();
                var payload = await cotStateManager.BeginTaskAsync(datasetDocId, overwriteTenant, forceUpdate, forceOverwriteForIncrementalUpdate, token);
                if (payload.NoNeed)
                {
                    return;
                }
                if (!payload.Succeeded)
                {
                    throw new DatasetPluginException("err_Cot" + payload.FailReason, $"The cache of dataset {datasetDocId} cannot be built: {payload.FailReason}.");
                }
                payload.TaskId = taskId;
                var response = new CotWorkerResponseDetail { CotKey = payload.CotKey };
                try
                {
                    var result = await _services.GetRequiredService<IScheduleService>().Schedule(new ScheduleTask
                    {
                        Type = DatasetRefresh.Instance,
                        DocumentId = datasetDocId,
                        Initiator = userCheckingExecutionPermission?.FriendlyName,
                        Token = authorization?.Substring("Bearer ".Length),
                        Payload = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(payload))
                    }, token);
                    response.Succeeded = result.Succeeded;
                    if (result.Succeeded)
                    {
                        response.Columns = result.Result["Columns"] as string;
                        response.InsertedRows = Convert.ToInt64(result.Result["InsertedRows"]);
                        response.NextIUCriteria = result.Result.TryGetValue("NextIUCriteria", out var criteria) ? criteria as string : null;
                    }
                    else
                    {
                        response.ErrorCode = result.Errors?.FirstOrDefault()?.ErrorCode ?? 0;
                        response.ErrorMessage = result.Cancelled ? "The task was cancelled." : string.Join(Environment.NewLine, result.Errors?.Select(e => e.Message) ?? Enumerable.Empty<string>());
                    }
                }
                catch (Exception ex)
                {
                    response.ErrorMessage = ex.Message;
                    await cotStateManager.EndTaskAsync(payload, response);
                    throw;
                }
                await cotStateManager.EndTaskAsync(payload, response);
                if (!response.Succeeded)
                {
                    throw new DatasetPluginException("err_CotWorkerFailed", response.ErrorMessage);
                }
                audit?.Invoke(null);
            }, taskId));
        }

        public Task<IDatasetTaskInfo> RunCotTaskInMemoryForBuildInSamplesAsync(IServiceProvider globalServices, string datasetDocId)
        {
            return RunCotTaskInWorkerAsync(globalServices, Users.LocalAdmin, datasetDocId);
        }

        public void AddInfo(string taskId, string key, string value)
        {
            if (_tasks.TryGetValue(taskId, out var info))
            {
                info.AddExtraInfo(key, value);
            }
        }

        public async Task WaitAsync(string taskId, CancellationToken cancelToken)
        {
            if (_tasks.TryGetValue(taskId, out var info))
            {
                await Task.WhenAny(info.Task, Task.Delay(Timeout.Infinite, cancelToken));
            }
        }
    }

    internal static class DatasetTaskManagerServiceExtensions
    {
        public static IServiceCollection AddDatasetTaskManagerService(this IServiceCollection services, IConfiguration configuration)
        {
            return services.AddSingleton<IDatasetTaskManager, DatasetTaskManager>();
        }
    }
}
