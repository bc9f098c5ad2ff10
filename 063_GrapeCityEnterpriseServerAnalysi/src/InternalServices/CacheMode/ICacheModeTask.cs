/*
 * Read-only view of a cache-mode task's completion and fault state, with calls that log success or
 * failure.
 */
using System;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode
{
    public interface ICacheModeTask
    {
        bool IsFaulted { get; }
        bool IsCompleted { get; }
        Exception Exception { get; }
        void LogSuccess();
        void LogFail(Exception exception);
    }
}
