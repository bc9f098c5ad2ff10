/*
 * Declares task handling for datasets. It creates tasks from cancellable actions, finds and lists
 * their infos, runs cached-table work in a worker or in memory for built-in samples, deletes
 * cached tables, annotates tasks, and waits on a task by id.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Dataset.Helper;
using Grapecity.Enterprise.Server.Dataset.Utils;
using Grapecity.Enterprise.Server.Services;

namespace Grapecity.Enterprise.Server.Dataset.Tasks
{
    public interface IDatasetTaskManager
    {
        /// <summary>
        /// The action receives a CancellationToken. The returned info carries the task's id.
        /// </summary>
        IDatasetTaskInfo CreateTask(Func<CancellationToken, Task> action, string overrideTaskId);

        Task DeleteCotAsync(string datasetDocId, IStorageSession docSession);

        IDatasetTaskInfo FindTask(string taskId);

        IDatasetTaskInfo GetTaskInfo(string taskId);

        IReadOnlyList<IDatasetTaskInfo> GetTaskInfoList();

        /// <summary>
        /// forceUpdate defaults to true and forceOverwriteForIncrementalUpdate to false. audit and
        /// overwriteTenant default to null.
        /// </summary>
        Task<IDatasetTaskInfo> RunCotTaskInWorkerAsync(
            IServiceProvider globalServices,
            IUser userCheckingExecutionPermission,
            string datasetDocId,
            Action<string> audit = null,
            bool forceUpdate = true,
            TenantBizModel overwriteTenant = null,
            bool forceOverwriteForIncrementalUpdate = false);

        /// <summary>
        /// Takes no user, unlike RunCotTaskInWorkerAsync.
        /// </summary>
        Task<IDatasetTaskInfo> RunCotTaskInMemoryForBuildInSamplesAsync(
            IServiceProvider globalServices,
            string datasetDocId);

        /// <summary>
        /// Adds a key and value to a task found by its id.
        /// </summary>
        void AddInfo(string taskId, string key, string value);
        
        Task WaitAsync(string taskId, CancellationToken cancelToken);
    }
}
