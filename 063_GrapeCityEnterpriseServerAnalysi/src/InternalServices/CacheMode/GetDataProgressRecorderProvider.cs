/*
 * Mirrors a data-loading run into an ICacheModeTaskInfo. The constructor and every logger it
 * creates write entity status through the same task info, and Dispose closes out whatever is still
 * running. Callers create the provider, hand out loggers from CreateLogger while entities load,
 * and then dispose it, so entries left unfinished are marked failed instead of staying Running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode;

internal class GetDataProgressRecorderProvider : IProgressLoggerProvider, IDisposable
{
    private readonly ICacheModeTaskInfo _cacheModeTaskInfo;

    /// <summary>
    /// A null entities array is allowed and registers nothing; loggers created later still record
    /// entities by their id.
    /// </summary>
    public GetDataProgressRecorderProvider(ref ICacheModeTaskInfo cacheModeTaskInfo, IEntity[] entities)
    {
        _cacheModeTaskInfo = cacheModeTaskInfo;
        if (entities != null)
        {
            foreach (var entity in entities)
            {
                _cacheModeTaskInfo.RecordEntity(entity.Id);
            }
        }
    }

    public IProgressLogger CreateLogger()
    {
        return new GetDataProcessRecorder(_cacheModeTaskInfo);
    }

    public void Dispose()
    {
        // GetValueOrDefault(Running) makes entries with no status count as running, so an entity
        // that never reported anything is also failed here with the fixed runtime error.
        var processing = _cacheModeTaskInfo.GetAllEntityProcesses()
            .Where(p => p.EntityStatus.GetValueOrDefault(EntityStatus.Running) == EntityStatus.Running);
        
        foreach (var process in processing)
        {
            _cacheModeTaskInfo.RecordEntityFail(process.EntityId, new ClusterFunctionalitiesException(200006, "Unknown runtime errors occurred."));
        }
    }

    /// <summary>
    /// Each log call forwards only the entity id; the model document id and the state dictionary
    /// are not used.
    /// </summary>
    private class GetDataProcessRecorder : IProgressLogger
    {
        private readonly ICacheModeTaskInfo _cacheModeTaskInfo;

        public GetDataProcessRecorder(ICacheModeTaskInfo cacheModeTaskInfo)
        {
            _cacheModeTaskInfo = cacheModeTaskInfo;
        }

        public void LogFail(string modelDocId, IEntity entity, Exception exception)
        {
            _cacheModeTaskInfo.RecordEntityFail(entity.Id, exception);
        }

        public void LogProgress(string modelDocId, IEntity entity, Progress progress,
            Dictionary<string, object> state = null)
        {
            _cacheModeTaskInfo.RecordEntityProcess(entity.Id, progress);
        }

        public void LogSuccess(string modelDocId, IEntity entity, long rowCount)
        {
            _cacheModeTaskInfo.RecordEntitySuccess(entity.Id, rowCount);
        }
    }
}
