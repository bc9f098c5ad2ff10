/*
 * Keeps stored scheduled task records and the execution service's job entries consistent. Add,
 * update and remove write the storage session first and then schedule, update or remove the
 * execution entry under the same id. Synchronization reads both sides once, builds executable
 * tasks from stored records that are valid and not past due, repairs execution entries that are
 * missing, different or duplicated, and removes entries that have no such stored counterpart.
 * Explicit triggers produce no executable task, so they stay in storage but are never scheduled.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Logging;
using Grapecity.Enterprise.Server.Scheduler.Execution;
using Grapecity.Enterprise.Server.Scheduler.Entities;
using Grapecity.Enterprise.Server.Scheduler.Schedule;
using Grapecity.Enterprise.Server.Scheduler.Schedule.Recurrence;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using System.Collections.Generic;
using Newtonsoft.Json;
using Grapecity.Enterprise.Scheduler.Facade.Models.Quartz;

namespace Grapecity.Enterprise.Server.Scheduler.Execution {
    /// <summary>
    /// Provides method to add/remove/update task in persistence-specific manner(onlu if syncronization or well-typed exceptions required)
    /// </summary>
    public static class TaskStoreSyncAdapter {

        /// <summary>
        /// Both sides are loaded into lists before any repair, so every comparison below runs
        /// against that snapshot, not against the state being changed.
        /// </summary>
        public static async Task SynchronizeStoreAndExecution(IStorageSession session, TaskExecutionService executionService, ILogger logger) {
            if (session == null) {
                throw new ArgumentNullException(nameof(session));
            }
            if (executionService == null) {
                throw new ArgumentNullException(nameof(executionService));
            }
            logger.LogInformation("Running schedule synchronization...");
            List<QuartzTask> externalTaskLisk = (await executionService.GetExternalTaskList(null)).ToList();
            List<Envelope<ScheduledTaskEntity>> dbStore = session.Query<ScheduledTaskEntity>().ToList();

            var toBeScheduled = new List<TaskExecutionService.ExecutableTask>();
            foreach(var envelope in dbStore) {
                var info     = envelope.Value.GetData();
                string taskId  = envelope.Id;
                // A record whose data fails validation is only logged, with its full JSON, and
                // skipped; it stays in storage.
                var taskInfo = info.ValidInstance();
                if (taskInfo == null) {
                    logger.LogError($"Invalid task with id <{taskId}> found in storage:{Environment.NewLine}{JsonConvert.SerializeObject(info, Newtonsoft.Json.Formatting.Indented)}");
                    continue;
                }
                // Outdated tasks are left out of toBeScheduled, so any execution entry still held
                // for them is treated as orphaned and removed below.
                if (CheckOutdated(taskInfo)) {
                    continue;
                }
                // Explicit triggers map to null here, which likewise leaves their execution
                // entries to the orphan cleanup.
                var execTask = ToExecutableTask(taskId, taskInfo);
                if (execTask != null) {
                    toBeScheduled.Add(execTask);
                }
            }
            foreach (var execTask in toBeScheduled) {
                // Entries are matched by TaskId, and the count decides the repair: none means
                // schedule, one means update only when the content differs, more than one means
                // remove all by task id and schedule once.
                var externalTask = externalTaskLisk.Where(t => t.TaskId.Equals(execTask.TaskId));
                switch (externalTask.Count()) {
                    case 0:
                        logger.LogWarning($"Repairing execution persistence state for task <{execTask.TaskId}>, reason: no execution entry found");
                        await executionService.ScheduleTask(execTask);
                        break;
                    case 1:
                        if (!AreMatching(execTask, externalTask.Single())) {
                            logger.LogWarning($"Repairing execution persistence state for task <{execTask.TaskId}>, reason: not synchronized execution entry detected");
                            await executionService.UpdateTask(execTask);
                        }
                        break;
                    default:
                        logger.LogCritical($"Repairing bad execution persistence state for task <{execTask.TaskId}>, reason: multiple execution entries detected. This should have never happen, something works not as expected!");
                        await executionService.RemoveTask(execTask.TaskId);
                        await executionService.ScheduleTask(execTask);
                        break;
                }
            }

            // Every external entry whose TaskId has no executable task counts as orphaned, which
            // covers deleted, invalid, outdated and explicit records alike.
            var toBeCleared = externalTaskLisk.Where(et => toBeScheduled.Find(t => t.TaskId.Equals(et.TaskId)) == null);
            foreach (var extDangling in toBeCleared) {
                logger.LogWarning($"Repairing bad execution persistence state: detected orphaned execution entry for task <{extDangling.TaskId}>");
                var removed = await executionService.RemoveTask(extDangling.Id);
                // A failed removal is only logged and the loop goes on, so the synchronization
                // still finishes.
                if (!removed) {
                    logger.LogWarning($"Failed to synchronize DB task storage and execution persistence: failed to remove orphaned external task!");
                }
            }
            logger.LogInformation("Schedule synchronization finished.");
        }

        /// <summary>
        /// The stored tasks the schedule service has to hold jobs for (valid, not outdated, not explicit),
        /// in the form it asks for when it rebuilds its jobs.
        /// </summary>
        public static List<ExecutableTaskDTO> GetExecutableTasks(IStorageSession session, ILogger logger) {
            if (session == null) {
                throw new ArgumentNullException(nameof(session));
            }
            var result = new List<ExecutableTaskDTO>();
            foreach (var envelope in session.Query<ScheduledTaskEntity>().ToList()) {
                // Unlike the synchronization, missing data also counts as invalid here, and the
                // logger may be null.
                var taskInfo = envelope.Value.GetData()?.ValidInstance();
                if (taskInfo == null) {
                    logger?.LogError($"Invalid task with id <{envelope.Id}> found in storage.");
                    continue;
                }
                if (CheckOutdated(taskInfo)) {
                    continue;
                }
                var execTask = ToExecutableTask(envelope.Id, taskInfo);
                if (execTask != null) {
                    result.Add(execTask.ToDTO());
                }
            }
            return result;
        }

        /// <summary>
        /// The two TaskInfo objects are compared through their Json.NET serialized text, so they
        /// match only when both strings are equal character for character.
        /// </summary>
        private static bool AreMatching(TaskExecutionService.ExecutableTask execTask, QuartzTask externalTask) {
            if (!execTask.TaskId.Equals(externalTask.TaskId)) {
                return false;
            }
            var execInfo = JsonConvert.SerializeObject(execTask.TaskInfo);
            var extInfo  = JsonConvert.SerializeObject(externalTask.TaskInfo);
            return execInfo.Equals(extInfo);
        }

        /// <summary>
        /// Callers read a null result as nothing to schedule. Once and Recurring map to their
        /// executable types, Explicit yields null, and any other trigger type throws.
        /// </summary>
        private static TaskExecutionService.ExecutableTask ToExecutableTask(string taskId, ScheduledTaskInfo taskInfo) {
            if (taskId == null) {
                throw new ArgumentNullException(nameof(taskId));
            }
            if (taskInfo == null) {
                throw new ArgumentNullException(nameof(taskInfo));
            }

            switch (taskInfo.Trigger) {
                case Once once:
                    return TaskExecutionService.OnceRunningTask.Create(taskId, taskInfo, once.Date);
                case Recurring recurring:
                    // The recurring task gets the pattern values plus the pattern's start date,
                    // end date and time zone id.
                    return TaskExecutionService.RecurringTask.Create(taskId,
                                                                     taskInfo,
                                                                     recurring.Pattern.Patterns.Select(p => p.Value),
                                                                     recurring.Pattern.StartDate,
                                                                     recurring.Pattern.EndDate,
                                                                     recurring.Pattern.TimeZoneId);
                case Explicit _:
                    return null;
                default:
                    throw new NotImplementedException($"Failed to sync DB storage and execution persistence: trigger type {taskInfo.Trigger} not implemented.");
            }
        }


        /// <summary>
        /// Detects if scheduling date is in the past.
        /// </summary>
        private static bool CheckOutdated(ScheduledTaskInfo taskInfo) {
            if (taskInfo == null) {
                throw new ArgumentNullException(nameof(taskInfo));
            }
            // Only Once and Recurring triggers can expire; Explicit returns false at once, and
            // unknown trigger types throw.
            DateTime? outdatingTime = null;
            switch (taskInfo.Trigger) {
                case Once once:
                    outdatingTime = once.Date;
                    break;
                case Recurring recurring:
                    outdatingTime = recurring.Pattern.EndDate;
                    break;
                case Explicit _:
                    return false;
                default:
                    throw new NotImplementedException($"Unsupported executable task type {taskInfo.Trigger.GetType()}.");
            }

            // Both sides are compared in UTC; ToUniversalTime treats an unspecified kind as local
            // time. Example: a Once date of 10:00 UTC checked at 10:05 UTC compares below zero, so
            // it is outdated. A recurring pattern with no end date never expires.
            return outdatingTime.HasValue ? DateTime.Compare(outdatingTime.Value.ToUniversalTime(), DateTime.UtcNow) < 0 : false;
        }


        /// <summary>
        /// The outdated check runs before anything is written, so a rejected task leaves neither
        /// storage nor execution changed.
        /// </summary>
        public static async Task<ScheduleEnvelope<ScheduledTaskInfoDTO>> AddTask(ScheduledTaskInfo taskInfo, IStorageSession session, TaskExecutionService executionService) {
            if (taskInfo == null) {
                throw new ArgumentNullException(nameof(taskInfo));
            }
            if (session == null) {
                throw new ArgumentNullException(nameof(session));
            }
            if (executionService == null) {
                throw new ArgumentNullException(nameof(executionService));
            }
            if (CheckOutdated(taskInfo)) {
                throw new ArgumentException($"Failed to update task in DB storage and execution persistence: provided task is outdated.", "endTime");
            }
            var newTask = new ScheduledTaskInfoDTO(taskInfo);
            ScheduledTaskEntity dbEntry = new ScheduledTaskEntity();
        
            dbEntry.SetData(newTask);

            // The id assigned by the session becomes the key of the execution entry, which is why
            // the storage write comes first.
            var addedEnv      = session.Add(dbEntry);
            var executableTas = ToExecutableTask(addedEnv.Id, taskInfo);

            if (executableTas != null) {
                await executionService.ScheduleTask(executableTas);
            }
            // The returned envelope pairs the storage id with the DTO that was stored.
            return new ScheduleEnvelope<ScheduledTaskInfoDTO>(addedEnv.Id, newTask);
        }


        /// <summary>
        /// The record is replaced in storage first, then the execution entry is brought in line
        /// with the new trigger.
        /// </summary>
        public static async Task<ScheduleEnvelope<ScheduledTaskInfoDTO>> UpdateTask(string taskId, ScheduledTaskInfo taskInfo, IStorageSession session, TaskExecutionService executionService) {
            if (String.IsNullOrEmpty(taskId)) {
                throw new ArgumentException(nameof(taskId));
            }
            if (taskInfo == null) {
                throw new ArgumentNullException(nameof(taskInfo));
            }
            if (session == null) {
                throw new ArgumentNullException(nameof(session));
            }
            if (executionService == null) {
                throw new ArgumentNullException(nameof(executionService));
            }
            if (CheckOutdated(taskInfo)) {
                throw new ArgumentException($"Failed to update task in DB storage and execution persistence: provided task is outdated.", "endTime");
            }
            // The record is looked up by id through a query, so an unknown id is reported as an
            // InvalidOperationException before anything is written.
            var envelope = session.Query<ScheduledTaskEntity>()
                                  .FirstOrDefault(t => t.Id == taskId);
            if (envelope == null) {
                throw new InvalidOperationException($"Failed to update task in DB storage and execution persistence: task <{taskId}> doesn't exist.");
            }
            var dto = new ScheduledTaskInfoDTO(taskInfo);
            envelope.Value.SetData(dto);
            session.Update(envelope);

            var execTask = ToExecutableTask(taskId, taskInfo);
            if (execTask != null) {
                await executionService.UpdateTask(execTask);
            } else {
                // A task changed to an Explicit trigger loses its execution entry but keeps its
                // stored record.
                await executionService.RemoveTask(taskId);
            }
            return new ScheduleEnvelope<ScheduledTaskInfoDTO>(taskId, dto);

        }


        public static async Task RemoveTask(string taskId, IStorageSession session, TaskExecutionService executionService) {
            if (String.IsNullOrEmpty(taskId)) {
                throw new ArgumentException(nameof(taskId));
            }
            if (session == null) {
                throw new ArgumentNullException(nameof(session));
            }
            if (executionService == null) {
                throw new ArgumentNullException(nameof(executionService));
            }
            try {
                // A storage miss becomes an InvalidOperationException, and in that case the
                // execution removal below is never attempted.
                session.Delete<ScheduledTaskEntity>(taskId);
            }
            catch (EntityNotFoundException) {
                throw new InvalidOperationException($"Failed to remove task from DB storage and execution persistence: task doesn't exist!");
            }
            // The boolean result of the execution removal is not checked here.
            await executionService.RemoveTask(taskId);
        }
    }
}
