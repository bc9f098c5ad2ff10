using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Claims;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Services;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Models.Quartz;
using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;
using Grapecity.Enterprise.Server.Scheduler.Contracts;
using Grapecity.Enterprise.Server.Scheduler.Entities;
using Grapecity.Enterprise.Server.Scheduler.Schedule;
using GrapeCity.Enterprise.Storage.Facade;
using IdentityModel.Client;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FacadeTaskType = Grapecity.Enterprise.Scheduler.Facade.Models.TaskType;

namespace Grapecity.Enterprise.Server.Scheduler.Execution
{
    /// <summary>
    /// Puts scheduled tasks into the Quartz scheduler of the schedule service and runs them when their
    /// jobs fire: each run is handed to the schedule service under the task's type and recorded.
    /// </summary>
    public class TaskExecutionService
    {
        private static TaskExecutionService _current;
        private static readonly ConcurrentDictionary<string, FacadeTaskType> _taskTypes = new ConcurrentDictionary<string, FacadeTaskType>();
        private static readonly HttpClient Http = new HttpClient();

        private readonly IQuartzScheduler _quartzScheduler;
        private readonly IScheduleService _scheduleService;
        private readonly IStorageSessionFactory _sessionFactory;
        private readonly ILogger _logger;
        private readonly IConfiguration _configuration;
        private readonly IDataProtector _tokenProtector;

        public TaskExecutionService(IQuartzScheduler quartzScheduler, IScheduleService scheduleService,
            IStorageSessionFactory sessionFactory, ILogger<TaskExecutionService> logger,
            IConfiguration configuration, IDataProtectionProvider dataProtection)
        {
            _quartzScheduler = quartzScheduler ?? throw new ArgumentNullException(nameof(quartzScheduler));
            _scheduleService = scheduleService ?? throw new ArgumentNullException(nameof(scheduleService));
            _sessionFactory = sessionFactory ?? throw new ArgumentNullException(nameof(sessionFactory));
            _logger = logger;
            _configuration = configuration;
            // The purpose the data-monitoring plug-in protects its rules' tokens under (its TokenHelper).
            _tokenProtector = dataProtection.CreateProtector("DataMonitoring.RefreshToken");
            _current = this;
        }

        public abstract class ExecutableTask
        {
            protected ExecutableTask(string taskId, ScheduledTaskInfo taskInfo)
            {
                TaskId = taskId ?? throw new ArgumentNullException(nameof(taskId));
                TaskInfo = new ScheduledTaskInfoDTO(taskInfo ?? throw new ArgumentNullException(nameof(taskInfo)));
            }

            public string TaskId { get; }

            public ScheduledTaskInfoDTO TaskInfo { get; }

            /// <summary>
            /// Dataset refreshes of one task never overlap.
            /// </summary>
            internal JobMeta Meta => new JobMeta { DisallowConcurrentExecution = TaskInfo.Task?.TaskType == TaskType.DatasetRefresh };

            internal IDictionary<string, string> ContextMap => new Dictionary<string, string>
            {
                { SchedulerConstants.TaskIdKey, TaskId },
                { SchedulerConstants.TaskInfoKey, JsonConvert.SerializeObject(TaskInfo) }
            };

            internal abstract Task Schedule(IQuartzScheduler scheduler);

            /// <summary>
            /// The form the schedule service asks for when it rebuilds its jobs.
            /// </summary>
            public abstract ExecutableTaskDTO ToDTO();
        }

        public sealed class OnceRunningTask : ExecutableTask
        {
            private OnceRunningTask(string taskId, ScheduledTaskInfo taskInfo, DateTime date) : base(taskId, taskInfo)
            {
                Date = date;
            }

            public DateTime Date { get; }

            public static OnceRunningTask Create(string taskId, ScheduledTaskInfo taskInfo, DateTime date)
            {
                return new OnceRunningTask(taskId, taskInfo, date);
            }

            internal override Task Schedule(IQuartzScheduler scheduler)
            {
                return scheduler.ScheduleOnceAsync(TaskId, ContextMap, Meta, Date);
            }

            public override ExecutableTaskDTO ToDTO()
            {
                return new ExecutableTaskDTO
                {
                    TaskId = TaskId,
                    TaskInfo = JObject.FromObject(TaskInfo),
                    TriggerType = TriggerType.Once,
                    TriggerArguments = JArray.FromObject(new object[] { Date }),
                    Meta = Meta
                };
            }
        }

        public sealed class RecurringTask : ExecutableTask
        {
            private RecurringTask(string taskId, ScheduledTaskInfo taskInfo, IEnumerable<string> patterns,
                DateTime? startDate, DateTime? endDate, string timeZoneId) : base(taskId, taskInfo)
            {
                Patterns = patterns.ToList();
                StartDate = startDate;
                EndDate = endDate;
                TimeZoneId = timeZoneId;
            }

            public IReadOnlyList<string> Patterns { get; }
            public DateTime? StartDate { get; }
            public DateTime? EndDate { get; }
            public string TimeZoneId { get; }

            public static RecurringTask Create(string taskId, ScheduledTaskInfo taskInfo, IEnumerable<string> patterns,
                DateTime? startDate, DateTime? endDate, string timeZoneId)
            {
                return new RecurringTask(taskId, taskInfo, patterns ?? throw new ArgumentNullException(nameof(patterns)), startDate, endDate, timeZoneId);
            }

            internal override Task Schedule(IQuartzScheduler scheduler)
            {
                return scheduler.ScheduleRecurringAsync(TaskId, ContextMap, Meta, Patterns, StartDate, EndDate, TimeZoneId);
            }

            public override ExecutableTaskDTO ToDTO()
            {
                return new ExecutableTaskDTO
                {
                    TaskId = TaskId,
                    TaskInfo = JObject.FromObject(TaskInfo),
                    TriggerType = TriggerType.Recurring,
                    TriggerArguments = JArray.FromObject(new object[] { Patterns, StartDate, EndDate, TimeZoneId }),
                    Meta = Meta
                };
            }
        }

        /// <summary>
        /// Jobs in the scheduler, all or those of one document.
        /// </summary>
        public async Task<IEnumerable<QuartzTask>> GetExternalTaskList(string documentId)
        {
            var tasks = await _quartzScheduler.GetQuartzTaskListAsync(documentId).ConfigureAwait(false);
            return tasks.Select(t => new QuartzTask
            {
                Id = t.Id,
                TaskId = t.TaskId,
                TaskInfo = t.TaskInfo?.ToObject<ScheduledTaskInfoDTO>()
            }).ToList();
        }

        public Task ScheduleTask(ExecutableTask task)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }
            return task.Schedule(_quartzScheduler);
        }

        /// <summary>
        /// Replaces the task's job.
        /// </summary>
        public async Task UpdateTask(ExecutableTask task)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }
            if (await _quartzScheduler.CheckExistsAsync(task.TaskId).ConfigureAwait(false))
            {
                await _quartzScheduler.RemoveJobAsync(task.TaskId).ConfigureAwait(false);
            }
            await task.Schedule(_quartzScheduler).ConfigureAwait(false);
        }

        public Task<bool> RemoveTask(string taskId)
        {
            return _quartzScheduler.RemoveJobAsync(taskId);
        }

        public Task<DateTime?> GetNextRunTime(string taskId, string pattern, DateTime? startDate, string timeZoneId)
        {
            return _quartzScheduler.GetNextRunDateAsync(taskId, pattern, startDate, timeZoneId);
        }

        /// <summary>
        /// Handler of the scheduler's job-fired event: the job carries the task id and its data as JSON.
        /// </summary>
        internal Task OnJobFired(string taskId, string taskInfo, string jobId)
        {
            var task = string.IsNullOrEmpty(taskInfo) ? null : JsonConvert.DeserializeObject<ScheduledTaskInfoDTO>(taskInfo).ValidInstance();
            if (task == null)
            {
                throw new InvalidOperationException($"Failed to execute scheduled task <{taskId}>: task in persistence appear to be invalid!");
            }
            return RunAsync(taskId, task, jobId);
        }

        /// <summary>
        /// Runs a fired task through the service in use.
        /// </summary>
        public static Task ExecuteTask(string taskId, ScheduledTaskInfo task, string scheduledId)
        {
            var service = _current ?? throw new InvalidOperationException("Task execution service is not started.");
            return service.RunAsync(taskId, task, scheduledId);
        }

        private async Task RunAsync(string taskId, ScheduledTaskInfo task, string scheduledId)
        {
            if (task.IsActive == false)
            {
                _logger?.LogInformation("Scheduled task <{taskId}> is inactive, run <{scheduledId}> skipped.", taskId, scheduledId);
                return;
            }

            var typeKey = task.Task.TaskType == TaskType.InternalSchedule ? task.InternalScheduleKey : task.Task.TaskType.ToString();
            var taskType = ResolveTaskType(typeKey)
                ?? throw new InvalidOperationException($"Failed to execute scheduled task <{taskId}>: task type <{typeKey}> is not known.");

            var user = task.Task.UserDetails;
            var claims = new List<Claim>();
            if (!string.IsNullOrEmpty(user?.Id))
            {
                claims.Add(new Claim("userid", user.Id));
            }
            if (!string.IsNullOrEmpty(user?.Name))
            {
                claims.Add(new Claim("name", user.Name));
            }

            var scheduleTask = new ScheduleTask
            {
                Type = taskType,
                Payload = string.IsNullOrEmpty(task.Task.Payload)
                    ? new Dictionary<string, object>()
                    : JsonConvert.DeserializeObject<Dictionary<string, object>>(task.Task.Payload),
                DocumentId = task.DocumentId,
                Initiator = user?.Id,
                Claims = claims
            };

            var executionTime = DateTime.UtcNow;
            _logger?.LogInformation("Running scheduled task <{taskId}> (run <{scheduledId}>) as {taskType}.", taskId, scheduledId, typeKey);
            TaskHistoryDTO history;
            try
            {
                // A task that keeps its user's token runs with the access token it is redeemed for,
                // as the user (and roles) that token names.
                if (!string.IsNullOrEmpty(user?.EncryptedRefreshToken))
                {
                    scheduleTask.Token = await RedeemTokenAsync(user).ConfigureAwait(false);
                    scheduleTask.Claims = new JwtSecurityTokenHandler().ReadJwtToken(scheduleTask.Token).Claims;
                }
                var result = await _scheduleService.Schedule(scheduleTask).ConfigureAwait(false);
                history = new TaskHistoryDTO
                {
                    ExecutionTime = executionTime,
                    Succeeded = result.Succeeded,
                    Cancelled = result.Cancelled,
                    Message = result.Errors == null ? null : string.Join(Environment.NewLine, result.Errors.Select(e => e.Message))
                };
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Scheduled task <{taskId}> failed.", taskId);
                history = new TaskHistoryDTO { ExecutionTime = executionTime, Succeeded = false, Message = ex.Message };
            }

            using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
            {
                var entity = new TaskHistoryEntity { TaskId = taskId };
                entity.SetData(history);
                session.Add(entity);
                session.ApplyChanges();
            }
        }

        /// <summary>
        /// An access token from the identity service for a task's stored token: a reference token kept
        /// from an integration request through the "delegation" grant, a sign-in's refresh token
        /// through the refresh grant of the portal client it was issued to.
        /// </summary>
        private async Task<string> RedeemTokenAsync(UserDetailsDTO user)
        {
            var integration = user.CreatedByIntegration == true;
            var response = await Http.RequestTokenAsync(new TokenRequest
            {
                Address = (_configuration["IdentityServer:Url"] ?? _configuration["IDENTSERVER_URL"]).TrimEnd('/') + "/connect/token",
                GrantType = integration ? "delegation" : "refresh_token",
                ClientId = integration ? "delegation" : "http-portal",
                ClientSecret = SecretGenerator.ConstSecret,
                Parameters = { { integration ? "token" : "refresh_token", _tokenProtector.Unprotect(user.EncryptedRefreshToken) } }
            }).ConfigureAwait(false);
            return response.IsError ? throw new InvalidOperationException($"The task's user token was refused: {response.Error}") : response.AccessToken;
        }

        /// <summary>
        /// The task type of the scheduler facade with the given unique type (those exposing a static Instance).
        /// </summary>
        private static FacadeTaskType ResolveTaskType(string uniqueType)
        {
            if (string.IsNullOrEmpty(uniqueType))
            {
                return null;
            }
            if (_taskTypes.TryGetValue(uniqueType, out var known))
            {
                return known;
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types.Where(t => typeof(FacadeTaskType).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    var instance = type.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)?.GetValue(null) as FacadeTaskType;
                    if (instance != null && instance.UniqueType == uniqueType)
                    {
                        return _taskTypes.GetOrAdd(uniqueType, instance);
                    }
                }
            }
            return null;
        }
    }
}
