/*
 * Maps data-monitoring definitions onto recurring jobs in the Quartz-based scheduler facade and
 * records audit entries for create, update and delete. Each job carries, under "taskInfo", a
 * ScheduledTaskInfoDTO. Its payload holds the serialized query, condition, notifications and
 * strategy, and its InternalScheduleKey is DataMonitoringExecution's UniqueType. Update removes
 * the job and creates it again under the same id. SynchronizeStoreAsync rebuilds the same DTOs for
 * every enabled monitoring in storage and returns them to the caller instead of scheduling them
 * itself.
 */
using Grapecity.Enterprise.Scheduler.Facade;
using GrapeCity.Enterprise.Server.DataMonitoring.Models;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Server.DataMonitoring.Exceptions;
using GrapeCity.Enterprise.Server.DataMonitoring.Utils;

namespace GrapeCity.Enterprise.Server.DataMonitoring.Services
{
	public class DataMonitoringTaskService
	{
		private readonly Grapecity.Enterprise.Scheduler.Facade.IQuartzScheduler _quartzScheduler;
		private readonly ILogger _logger;

		public DataMonitoringTaskService(Grapecity.Enterprise.Scheduler.Facade.IQuartzScheduler quartzScheduler, ILoggerFactory loggerFactory)
		{
			this._quartzScheduler = quartzScheduler;
			this._logger = loggerFactory == null ? (ILogger)null : loggerFactory.CreateLogger<DataMonitoringTaskService>();
		}

		/// <summary>
		/// The audit entry is written only after scheduling succeeds. A scheduling failure
		/// propagates as the wrapped create exception, and no audit is recorded.
		/// </summary>
		public async Task CreateDataMonitoringTaskAsync(IServiceProvider svcProviderstring, string id, string name, string dashboardId, DataMonitoringInfo dataMonitoringInfo)
		{
			await this.CreateDataMonitoringTaskImplAsync(svcProviderstring, id, name, dashboardId, dataMonitoringInfo);
			AuditLogImpl.AddAuditLog(svcProviderstring, "Create Task", id, name, "Task created successfully");
		}

		/// <summary>
		/// Replaces the job by removing it and then scheduling it again with the same id. Creation
		/// runs only when the removal reports that a job was removed. Any failure, including the
		/// create exception that is already wrapped, is logged and wrapped again as an update
		/// failure.
		/// </summary>
		public async Task UpdateDataMonitoringTaskAsync(IServiceProvider svcProviderstring, string id, string name, string dashboardId, DataMonitoringInfo dataMonitoringInfo)
		{
			try
			{
				if (await this.DeleteDataMonitoringTaskImplAsync(svcProviderstring, id, name))
				{
					await this.CreateDataMonitoringTaskImplAsync(svcProviderstring, id, name, dashboardId, dataMonitoringInfo);
				}
			}
			catch (Exception ex)
			{
				this._logger.LogError("Update data monitoring task error. id: {id}, dashboardId:{dashboardId}, data monitoring info: {@dataMonitoringInfo}", (object)id, (object)dashboardId, (object)dataMonitoringInfo);
				throw DataMonitoringException.BuildUpdateDataMonitoringFailed(ex);
			}
			AuditLogImpl.AddAuditLog(svcProviderstring, "Update Task", id, name, "Task updated successfully");
		}

		/// <summary>
		/// isRevokeViewPermission only suppresses the audit entry. The job is removed either way,
		/// and removal failures are wrapped as delete failures.
		/// </summary>
		public async Task DeleteDataMonitoringTaskAsync(IServiceProvider svcProviderstring, string id, string name, bool isRevokeViewPermission = false)
		{
			try
			{
				await this.DeleteDataMonitoringTaskImplAsync(svcProviderstring, id, name);
			}
			catch (Exception ex)
			{
				this._logger.LogError("Delete data monitoring task error. id: {id}, name: {name}", (object)id, (object)name);
				throw DataMonitoringException.BuildDeleteDataMonitoringFailed(ex);
			}
			if (isRevokeViewPermission)
			{
				return;
			}
			AuditLogImpl.AddAuditLog(svcProviderstring, "Delete Task", id, name, "Task deleted successfully");
		}

		/// <summary>
		/// The job data holds the id and the task-info DTO as JSON text.
		/// DisallowConcurrentExecution false lets runs of the same job overlap. The plan's single
		/// Pattern becomes a one-element pattern list. StartDate is passed as stored, possibly
		/// null, whereas the DTO's trigger fills a missing start with DateTime.Now. ExecutionPlan
		/// must be non-null.
		/// </summary>
		private async Task CreateDataMonitoringTaskImplAsync(IServiceProvider svcProvider, string id, string name, string dashboardId, DataMonitoringInfo dataMonitoringInfo)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>()
			{
				{
					"taskId",
					id
				},
				{
					"taskInfo",
					JsonConvert.SerializeObject((object) DataMonitoringTaskService.GenerateScheduledTaskInfoDTO(id, dashboardId, dataMonitoringInfo))
				}
			};
			RecurrenceInfo executionPlan = dataMonitoringInfo.ExecutionPlan;
			try
			{
				await this._quartzScheduler.ScheduleRecurringAsync(id, (IDictionary<string, string>)dictionary, new Grapecity.Enterprise.Scheduler.Facade.JobMeta()
				{
					DisallowConcurrentExecution = false
				}, (IEnumerable<string>)new List<string>()
				{
					executionPlan.Pattern
				}, executionPlan.StartDate, executionPlan.EndDate, executionPlan.TimezoneId);
			}
			catch (Exception ex)
			{
				this._logger.LogError("Create data monitoring task error. dashboardId:{dashboardId}, data monitoring info: {@dataMonitoringInfo}", (object)dashboardId, (object)dataMonitoringInfo);
				throw DataMonitoringException.BuildCreateDataMonitoringTaskFailed(ex);
			}
		}

		/// <summary>
		/// Returns the scheduler's removal result for the id. UpdateDataMonitoringTaskAsync uses
		/// that result to decide whether to recreate the job.
		/// </summary>
		private async Task<bool> DeleteDataMonitoringTaskImplAsync(IServiceProvider svcProvider, string id, string name)
		{
			return await this._quartzScheduler.RemoveJobAsync(id);
		}

		/// <summary>
		/// Rebuilds the scheduler's view from storage. The query is filtered in storage to Enabled
		/// monitorings. Each monitoring's DataMonitoringInfo is then read from its attachment, with
		/// one awaited fetch per monitoring. A null session throws ArgumentNullException, while
		/// logger may be null.
		/// </summary>
		public async Task<List<Grapecity.Enterprise.Scheduler.Facade.Models.Quartz.ExecutableTaskDTO>> SynchronizeStoreAsync(IStorageSession session, ILogger logger)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}
			logger?.LogInformation("Running data monitoring schedule synchronization...");
			List<Envelope<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>> dataMonitorings = await session.AsAsync<Envelope<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>>((IQueryable<Envelope<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>>)session.Query<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>().Where<Envelope<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>>((Expression<Func<Envelope<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring>, bool>>)(d => d.Value.Enabled))).ToListAsync(new CancellationToken());
			List<Grapecity.Enterprise.Scheduler.Facade.Models.Quartz.ExecutableTaskDTO> toBeScheduled = new List<Grapecity.Enterprise.Scheduler.Facade.Models.Quartz.ExecutableTaskDTO>();
			foreach (Envelope<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring> dataMonitoring in dataMonitorings)
			{
				DataMonitoringInfo dataMonitoringInfo = await session.GetAttachmentContentAsync<GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoring, GrapeCity.Enterprise.Server.DataMonitoring.Models.DataMonitoringInfo>(dataMonitoring.Id, new int?());
				RecurrenceInfo executionPlan = dataMonitoringInfo.ExecutionPlan;
				// The argument order is pattern list, start, end, time zone. This matches the
				// trailing parameters passed to ScheduleRecurringAsync in
				// CreateDataMonitoringTaskImplAsync. A missing start becomes the time of
				// synchronization.
				List<object> triggerArguments = new List<object>()
				{
					new List<string>()
					{
						executionPlan.Pattern
					},
					executionPlan.StartDate ?? DateTime.Now,
					executionPlan.EndDate,
					executionPlan.TimezoneId
				};
				// Uses the same job meta and task-info DTO as the create path, but stores the DTO
				// as a JObject rather than a JSON string. DashboardId is read from the stored
				// envelope.
				toBeScheduled.Add(new Grapecity.Enterprise.Scheduler.Facade.Models.Quartz.ExecutableTaskDTO()
				{
					TriggerType = Grapecity.Enterprise.Scheduler.Facade.Models.Quartz.TriggerType.Recurring,
					TriggerArguments = JArray.FromObject((object)triggerArguments),
					TaskId = dataMonitoring.Id,
					Meta = new Grapecity.Enterprise.Scheduler.Facade.JobMeta()
					{
						DisallowConcurrentExecution = false
					},
					TaskInfo = JObject.FromObject((object)DataMonitoringTaskService.GenerateScheduledTaskInfoDTO(dataMonitoring.Id, dataMonitoring.Value.DashboardId, dataMonitoringInfo))
				});
			}
			logger?.LogInformation("There are {count} enabled data monitorings.", (object)toBeScheduled.Count);
			return toBeScheduled;
		}

		/// <summary>
		/// Payload is a dictionary serialized to JSON in which each sub-object is already its own
		/// JSON string. A consumer therefore parses twice: once for the dictionary, and again for
		/// an entry such as "Query". PluginKey "dataMonitoring" and InternalScheduleKey tie the
		/// task to DataMonitoringExecution's UniqueType.
		/// </summary>
		private static ScheduledTaskInfoDTO GenerateScheduledTaskInfoDTO(string id, string dashboardId, DataMonitoringInfo dataMonitoringInfo)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>()
			{
				{
					"PluginKey",
					(object) "dataMonitoring"
				},
				{
					"DashboardId",
					(object) dashboardId
				},
				{
					"Query",
					(object) JsonConvert.SerializeObject((object) dataMonitoringInfo.Query)
				},
				{
					"Condition",
					(object) JsonConvert.SerializeObject((object) dataMonitoringInfo.Condition)
				},
				{
					"Notification",
					(object) JsonConvert.SerializeObject((object) dataMonitoringInfo.Notifications)
				},
				{
					"NotificationStrategy",
					(object) JsonConvert.SerializeObject((object) dataMonitoringInfo.NotificationStrategy)
				}
			};
			RecurrenceInfo executionPlan = dataMonitoringInfo.ExecutionPlan;
			ScheduledTaskInfoDTO scheduledTaskInfoDto = new ScheduledTaskInfoDTO()
			{
				DocumentId = id,
				Description = "Data Monitoring",
				InternalScheduleKey = DataMonitoringExecution.Instance.UniqueType,
				IsActive = new bool?(true)
			};
			// The task runs as the local admin and carries the refresh token and integration flag
			// from the query, so Query must be non-null.
			scheduledTaskInfoDto.Task = new TaskInfoDTO()
			{
				TaskType = new ScheduleTaskType?(ScheduleTaskType.InternalSchedule),
				Payload = JsonConvert.SerializeObject((object)dictionary),
				UserDetails = new UserDetailsDTO()
				{
					Id = Users.LocalAdmin.Key,
					Name = Users.LocalAdmin.FriendlyName,
					EncryptedRefreshToken = dataMonitoringInfo.Query.EncryptReferenceToken,
					CreatedByIntegration = new bool?(dataMonitoringInfo.Query.CreatedByIntegration)
				}
			};
			// StartDate defaults to DateTime.Now when unset. The start therefore depends on when
			// the DTO is generated, such as at creation or at each synchronization.
			scheduledTaskInfoDto.Trigger = new RecurrenceDTO()
			{
				Pattern = new RecurrenceInfoDTO()
				{
					StartDate = executionPlan.StartDate ?? DateTime.Now,
					EndDate = executionPlan.EndDate,
					Patterns = new List<string>()
					{
						executionPlan.Pattern
					},
					TimeZoneId = executionPlan.TimezoneId
				}
			};
			return scheduledTaskInfoDto;
		}
	}
}
