/*
 * Keeps cache-mode task records keyed by session id: CreateAndStore adds one, TryGetTaskInfo looks
 * one up, and TryRemoveTaskInfo drops one.
 */
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode
{
    public interface ICacheModeTaskStore
    {
        ICacheModeTaskInfo CreateAndStore(string sessionId);

        bool TryGetTaskInfo(string sessionId, out ICacheModeTaskInfo taskInfo);

        bool TryRemoveTaskInfo(string sessionId);
    }
}
