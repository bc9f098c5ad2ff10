/*
 * Runs one scheduled data monitoring check and records its outcome in the cache store.
 * ProcessAsync first checks the caller's role claim and reads the dashboard id, query, threshold
 * condition, notification list and notification strategy from the task payload, failing early if
 * any is missing. It then queries a single value, tests it with CompareWithThreshold, and decides
 * whether to notify. That decision uses the strategy and a per-monitoring first-trigger time kept
 * in the cache store. Every path that gets past payload validation ends in RecordCacheInfo,
 * directly or through SendNotification, which updates the cached status entry for the monitoring
 * id.
 */
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Schedule;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Server.DataMonitoring.Helper;
using GrapeCity.Enterprise.Server.DataMonitoring.Models;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Services
{
    public class DataMonitoringExecutionProcessor : ILocalTaskProcessor
    {
        private readonly ILogger _logger;

        private readonly ICacheStoreService _cacheStoreService;

        private readonly NotificationService _notificationService;

        private readonly IDataMonitoringService _dataMonitoringService;

        private readonly IStorageSessionFactory _sessionFactory;

        private readonly IConfiguration _configuration;

        public DataMonitoringExecutionProcessor(ILoggerFactory loggerFactory, ICacheStoreService cacheStoreService,
            NotificationService notificationService, IDataMonitoringService dataMonitoringService, IStorageSessionFactory sessionFactory, IConfiguration configuration)
        {
            // The logger is null when no factory is given, so every log call below uses the
            // null-conditional operator.
            _logger = loggerFactory?.CreateLogger<DataMonitoringExecutionProcessor>();
            _cacheStoreService = cacheStoreService;
            _notificationService = notificationService;
            _dataMonitoringService = dataMonitoringService;
            _sessionFactory = sessionFactory;
            _configuration = configuration;
        }

        public void Dispose()
        {
            // No resources to dispose.
        }

        public Task<IReadResultDirective> GetResult(TaskRequestMessage task, TaskResponseMessage response,
            CancellationToken token)
        {
            // No result document is produced; a shared null directive is returned.
            return Task.FromResult(NullResultDirective.Instance as IReadResultDirective);
        }

        public Task HandleComplete(TaskResponseMessage result)
        {
            return Task.CompletedTask;
        }

        public async Task<TaskResponseMessage> ProcessAsync(TaskRequestMessage task, CancellationToken token)
        {
            // Captured once per run, so the cache entry, the first-trigger time and the
            // notification content all carry the same local timestamp.
            var executionTime = DateTime.Now;
            _logger?.LogDebug("Start execute data monitoring task, id: {documentId}, executionTime: {executionTime}",
                task.DocumentId, executionTime);
            // Cancellation is checked only here, before any payload is read or any query runs.
            if (token.IsCancellationRequested)
            {
                _logger?.LogInformation("Data monitoring task '{id}' was canceled.", task.ID);
                return task.CreateCancelResponse();
            }

            var dataMonitoringId = task.DocumentId;
            if (task.Claims == null)
            {
                _logger?.LogError("User claims is null. Data Monitoring Id: {dataMonitoringId}", dataMonitoringId);
                return task.CreateFailResponse(new TaskError()
                    { Message = $"User claims is null. Data Monitoring Id: {dataMonitoringId}" });
            }

            // 验证用户是否有查看数据监控权限
            var viewDataMonitoring = task.Claims.Any(c => c.Type == "role" && c.Value == "view-data-monitoring");
            // Without a claim of type "role" with that value, the monitoring id is disabled
            // through a session opened as the local admin, and the task fails.
            if (!viewDataMonitoring)
            {
                using var storageSession = _sessionFactory.OpenSession(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin);
                await _dataMonitoringService.DisableDataMonitoring(storageSession,
                        new List<string>() { dataMonitoringId }, true); // 如果用户无数据库监控权限，更新数据监控状态为禁用
                _logger?.LogInformation(
                    "The user don't have view data monitoring permission, the data monitoring has been disabled. Data Monitoring Id: {dataMonitoringId}", dataMonitoringId);

                return task.CreateFailResponse(new TaskError()
                    { Message = $"The user don't have view data monitoring permission. Data Monitoring Id: {dataMonitoringId}" });
            }

            // 从task.Payload中获取数据监控配置信息
            // 获取dashboard信息
            task.Payload.TryGetValue("DashboardId", out var dashboardIdObj);
            // The payload entries are expected to hold strings; the casts here and below assume
            // that.
            var dashboardId = dashboardIdObj != null ? (string)dashboardIdObj : null;
            if (string.IsNullOrEmpty(dashboardId))
            {
                _logger?.LogError("Dashboard id does not exist. Data Monitoring Id: {dataMonitoringId}", dataMonitoringId);
                return task.CreateFailResponse(new TaskError()
                    { Message = $"Dashboard id does not exist. Data Monitoring Id: {dataMonitoringId}" });
            }

            // 获取查询信息
            task.Payload.TryGetValue("Query", out var queryObj);
            // Query, condition, notification list and strategy are JSON strings; a missing entry
            // or a JSON literal null both end as null and fail the task.
            var query = queryObj != null ? JsonConvert.DeserializeObject<QueryInfo>((string)queryObj) : null;
            if (query == null)
            {
                _logger?.LogError("QueryInfo does not exist. Data Monitoring Id: {dataMonitoringId}", dataMonitoringId);
                return task.CreateFailResponse(new TaskError()
                    { Message = $"QueryInfo does not exist. Data Monitoring Id: {dataMonitoringId}" });
            }

            // 获取阈值条件
            task.Payload.TryGetValue("Condition", out var conditionObj);
            var condition = conditionObj != null ? JsonConvert.DeserializeObject<ConditionInfo>((string)conditionObj) : null;
            if (condition == null)
            {
                _logger?.LogError("ConditionInfo does not exist. Data Monitoring Id: {dataMonitoringId}", dataMonitoringId);
                return task.CreateFailResponse(new TaskError()
                { Message = $"ConditionInfo does not exist. Data Monitoring Id: {dataMonitoringId}" });
            }

            // 获取通知信息
            task.Payload.TryGetValue("Notification", out var notificationObj);
            var notificationList = notificationObj != null
                ? JsonConvert.DeserializeObject<List<NotificationInfo>>((string)notificationObj)
                : null;
            // An empty list is rejected as well, because SendNotification takes its content
            // template from the first item.
            if (notificationList == null || notificationList.Count == 0)
            {
                _logger?.LogError("NotificationInfo does not exist. Data Monitoring Id: {dataMonitoringId}", dataMonitoringId);
                return task.CreateFailResponse(new TaskError()
                    { Message = $"NotificationInfo does not exist. Data Monitoring Id: {dataMonitoringId}" });
            }

            // 获取通知策略信息
            task.Payload.TryGetValue("NotificationStrategy", out var notificationStrategyObj);
            var notificationStrategy = notificationStrategyObj != null
                ? JsonConvert.DeserializeObject<NotificationStrategyInfo>((string)notificationStrategyObj)
                : null;
            if (notificationStrategy == null)
            {
                _logger?.LogError("NotificationStrategyInfo does not exist. Data Monitoring Id: {dataMonitoringId}", dataMonitoringId);
                return task.CreateFailResponse(new TaskError()
                    { Message = $"NotificationStrategyInfo does not exist. Data Monitoring Id: {dataMonitoringId}" });
            }

            object value;
            try
            {
                // The query runs under a session for the task's user, and the session is disposed
                // as soon as the value is returned.
                using var executeSession = _sessionFactory.OpenExecuteSession(task.GetUser());
                value = await _dataMonitoringService.QueryData(dashboardId, query, executeSession, task.Claims, task.Token);
            }
            catch (AnalysisServiceException ex)
            {
                // The inner exception's message is preferred when it is non-empty.
                var message = ex.Message;
                if (ex.InnerException != null && !string.IsNullOrEmpty(ex.InnerException.Message))
                {
                    message = ex.InnerException.Message;
                }

                // Query failures mark the cached entry Failed with no error code, and no threshold
                // check is made.
                RecordCacheInfo(dataMonitoringId, executionTime, message);
                return task.CreateFailResponse(new TaskError() { Message = message });
            }
            catch (Exception ex)
            {
                RecordCacheInfo(dataMonitoringId, executionTime, ex.Message);
                return task.CreateFailResponse(new TaskError() { Message = ex.Message });
            }

            // 和阈值比较
            var reachThreshold = false;
            // Conversion errors and unsupported operators thrown by the comparison fail the task,
            // so no notification is sent.
            try
            {
                reachThreshold = CompareWithThreshold(value, condition);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex,
                    "Compare with threshold failed, data monitoring id: {dataMonitoringId}, reach threshold: {reachThreshold}, query value: {value}, condition: {@condition}",
                    dataMonitoringId, reachThreshold, value, condition);
                RecordCacheInfo(dataMonitoringId, executionTime, ex.Message);
                return task.CreateFailResponse(new TaskError() { Message = ex.Message });
            }

            // The same context feeds the content builder and the notification service.
            var contentContext = new NotificationContentContext()
            {
                SessionFactory = _sessionFactory,
                Configuration = _configuration,
                DashboardId = dashboardId,
                Value = value,
                Condition = condition,
                ExecutionTime = executionTime,
                Field = query.Field,
                DataMonitoringId = dataMonitoringId
            };

            // 根据通知策略判断是否需要发送通知
            if (reachThreshold)
            {
                // With this strategy, each run that reaches the threshold sends a notification.
                if (notificationStrategy.Type == "Notification_On_Every_Trigger")
                {
                    await SendNotification(task.Claims, dataMonitoringId, notificationList, contentContext);
                }
                else
                {
                    // 只通知第一次触发 或者 没有及时清除首次触发时间
                    var firstTriggerTime = _cacheStoreService.GetFirstTriggerTimeCache(dataMonitoringId);
                    // Any other strategy type is handled as a time window: with no cached
                    // first-trigger time, this is the first trigger, so it notifies and starts the
                    // window at this run.
                    if (firstTriggerTime == null || !firstTriggerTime.HasValue)
                    {
                        await SendNotification(task.Claims, dataMonitoringId, notificationList, contentContext);
                        _cacheStoreService.AddOrUpdateFirstTriggerTimeCache(dataMonitoringId, executionTime);
                    }
                    else
                    {
                        // Both times are cut to whole seconds. Take a first trigger at 10:00:00
                        // and a window of 300: a run at 10:05:30 gives 330 > 300, so it notifies
                        // and restarts the window at 10:05:30. A run at 10:04:00 gives 240 and
                        // only records. Exactly 300 does not notify.
                        var totalSeconds = GetTotalSeconds(executionTime) -
                                           GetTotalSeconds(firstTriggerTime.Value);
                        if (totalSeconds > notificationStrategy.Definition.TotalSeconds)
                        {
                            await SendNotification(task.Claims, dataMonitoringId, notificationList, contentContext);
                            _cacheStoreService.AddOrUpdateFirstTriggerTimeCache(dataMonitoringId, executionTime);
                        }
                        else
                        {
                            // SendNotification records its own cache entry with the alarm fields. This
                            // call covers runs in the window that send nothing.
                            RecordCacheInfo(dataMonitoringId, executionTime);
                        }
                    }
                }
            }
            else
            {
                if (notificationStrategy.Type == "Notification_On_Every_Trigger")
                {
                    RecordCacheInfo(dataMonitoringId, executionTime);
                }
                else
                {
                    // 不满足阈值，未触发报警，只通知第一次触发 或者 没有及时清除首次触发时间
                    var firstAlarmTime = _cacheStoreService.GetFirstTriggerTimeCache(dataMonitoringId);
                    // With no cached time, the difference is 0, so nothing is cleared. Otherwise
                    // the time is cleared only after the window has passed since the first
                    // trigger, so a short dip below the threshold inside the window does not reset
                    // it.
                    var totalSeconds = GetTotalSeconds(executionTime) - GetTotalSeconds(firstAlarmTime == null || !firstAlarmTime.HasValue ? executionTime : firstAlarmTime.Value);
                    if (totalSeconds > notificationStrategy.Definition.TotalSeconds)
                    {
                        _cacheStoreService.ClearFirstTriggerTimeCache(dataMonitoringId);
                    }

                    // Below-threshold runs are recorded as Running with no alarm.
                    RecordCacheInfo(dataMonitoringId, executionTime);
                }
            }

            return task.CreateSuccessResponse();
        }

        private bool CompareWithThreshold(object value, ConditionInfo condition)
        {
            // A null or DBNull value matches only when the threshold is also null and the operator
            // includes equality; for example, null with "=" is true, while null with ">" is false.
            if (value is null || value == DBNull.Value)
            {
                if (condition.Threshold == null && (string.Equals(condition.Operator, "=") ||
                                                    string.Equals(condition.Operator, ">=") ||
                                                    string.Equals(condition.Operator, "<=")))
                {
                    return true;
                }

                return false;
            }
            var valueType = value!.GetType();
            int compareResult;
            try
            {
                // DateTimeOffset and TimeSpan values get the threshold parsed into their own type.
                // Other values use Convert.ChangeType to the value's runtime type, so the value
                // must implement IComparable. For an int 42 and threshold "40", CompareTo gives a
                // positive result, so ">" is true.
                if (valueType == typeof(DateTimeOffset)) // "2024-01-01T08:00:00+8:00"
                {
                    var converted = DateTimeOffset.Parse(condition.Threshold);
                    compareResult = ((IComparable)value).CompareTo(converted);
                }
                else if (valueType == typeof(TimeSpan)) // "02:00:00"
                {
                    var converted = TimeSpan.Parse(condition.Threshold);
                    compareResult = ((IComparable)value).CompareTo(converted);
                }
                else
                {
                    // Convert.ChangeType uses the current culture. A threshold the target type
                    // cannot parse, such as "40.5" for an int, throws and is rethrown after
                    // logging.
                    var converted = Convert.ChangeType(condition.Threshold, valueType);
                    compareResult = ((IComparable)value).CompareTo(converted);
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Compare with threshold error. Field Value: {value}, Threshold: {threshold}", value,
                    condition.Threshold);
                // 比较的时候，convert出错，不应该发报警，应抛出异常
                throw;
            }

            // The operator switch sits outside the try, so an unknown operator throws
            // NotSupportedException straight to ProcessAsync, which catches it.
            return condition.Operator switch
            {
                ">" => compareResult > 0,
                "<" => compareResult < 0,
                "=" => compareResult == 0,
                ">=" => compareResult >= 0,
                "<=" => compareResult <= 0,
                _ => throw new NotSupportedException($"The operator {condition.Operator} is not supported."),
            };
        }

        private async Task SendNotification(IEnumerable<Claim> claims, string dataMonitoringId,
            List<NotificationInfo> notificationInfoList, NotificationContentContext contentContext)
        {
            // The content is built once from the first item's template, with an empty string if
            // that item is null, and then written into every item, changing the deserialized list
            // in place.
            var content = NotificationContentHelper.BuildNotificationContent(notificationInfoList.First()?.Content ?? "", contentContext);
            foreach (var item in notificationInfoList)
            {
                item.Content = content;
            }

            try
            {
                await _notificationService.Notify(claims, dataMonitoringId, notificationInfoList, contentContext);
                // A successful send records the run as Running with the alarm flag, value and
                // content set.
                RecordCacheInfo(dataMonitoringId, contentContext.ExecutionTime, null, null, true, contentContext.Value, content);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex,
                    "Send notification error. Data Monitoring Id:{dataMonitoringId}, Field Value:{value}, Condition:{condition}, Notification Info:{@notificationInfoList}, ExecutionTime:{executionTime}",
                    dataMonitoringId, contentContext.Value, contentContext.Condition, notificationInfoList,
                    contentContext.ExecutionTime);
                // A failed send still records the alarm value and content, but marks the entry
                // Failed with the fixed code "540011". The exception is swallowed, so ProcessAsync
                // still returns success.
                RecordCacheInfo(dataMonitoringId, contentContext.ExecutionTime, ex.Message, "540011",
                    true, contentContext.Value, content);
            }
        }

        /// <summary>
        /// Reads the cached entry, or creates one for the id, and writes it back after updating it.
        /// Status and AlarmStatus are overwritten on every call, so a later non-alarm run resets
        /// AlarmStatus to false. LastError and the last-alarm fields are replaced only when a new
        /// error or alarm arrives, so earlier ones remain otherwise.
        /// </summary>
        private void RecordCacheInfo(string id, DateTime executionTime, string errorMessage = null,
            string errorCode = null, bool isAlarm = false, object alarmValue = null, string alarmContent = null)
        {
            try
            {
                var info = _cacheStoreService.GetDataMonitoringInfo(id);
                if (info == null)
                {
                    info = new DataMonitoringCacheModel() { Id = id };
                }

                info.Status = string.IsNullOrEmpty(errorMessage) ? "Running" : "Failed";
                info.AlarmStatus = isAlarm;
                info.ExecutionTime = executionTime;
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    info.LastError = new DataMonitoringLastErrorCacheModel()
                    {
                        LastErrorMessage = SimplifyErrorMessage(errorMessage),
                        LastErrorTime = executionTime,
                        LastErrorCode = errorCode
                    };
                }

                if (isAlarm)
                {
                    info.LastAlarmValue = alarmValue;
                    info.LastAlarmContent = alarmContent;
                    info.LastAlarmTime = executionTime;
                }

                _cacheStoreService.AddOrUpdateDataMonitoringInfo(info);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex,
                    "Record data monitoring cache info error, dataMonitoringId: {id}, isAlarm: {isAlarm}, errorMessage: {errorMessage}, executionTime: {executionTime}", 
                    id, isAlarm, errorMessage, executionTime.ToString("yyyy-MM-dd HH:mm:ss"));
            }
 
        }

        /// <summary>
        /// Goes through the configured endings in order. For each one found at an index above 0, it
        /// cuts the message just before the character that precedes the ending. For example, an
        /// ending at index 14 leaves characters 0 to 12, dropping a separating space. A match at
        /// index 0 leaves the message as it is.
        /// </summary>
        private static string SimplifyErrorMessage(string errorMessage)
        {
            if (string.IsNullOrEmpty(errorMessage))
            {
                return errorMessage;
            }

            var span = errorMessage.AsSpan();
            foreach (var ending in Constants.NeedSimplifiedErrorMessageEndings)
            {
                var index = span.LastIndexOf(ending);
                if (index > 0)
                {
                    span = span[..(index - 1)];
                }
            }

            return span.ToString();
        }

        private static long GetTotalSeconds(DateTime dateTime)
        {
            // Integer division truncates, so 10:00:00.9 and 10:00:01.1 give a difference of 1
            // second; DateTime.Kind is not considered.
            return dateTime.Ticks / TimeSpan.TicksPerSecond;
        }
    }
}
