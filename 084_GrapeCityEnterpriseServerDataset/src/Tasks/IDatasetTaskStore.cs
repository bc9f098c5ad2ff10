/*
 * Keeps dataset task infos by task id. It can create and store one, look one up or remove one with
 * Try methods that return a bool, list them all, or clear them.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset.Tasks
{
    internal interface IDatasetTaskStore
    {
        IDatasetTaskInfo CreateAndStore(string taskId);

        bool TryGetTaskInfo(string taskId, out IDatasetTaskInfo taskInfo);

        IReadOnlyList<IDatasetTaskInfo> GetAllTaskInfos();

        bool TryRemoveTaskInfo(string taskId);

        void Clear();
    }
}
