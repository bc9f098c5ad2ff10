/*
 * Provides a progress logger whose methods do nothing, for use when progress output is not wanted.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing
{
    internal class NullProgressLoggerProvider : IProgressLoggerProvider
    {
        public IProgressLogger CreateLogger()
        {
            // Every call returns the same shared instance, since the logger holds no state.
            return NullProgressLoggerProvider.NullProgressLogger.Instance;
        }

        public void Dispose()
        {
        }

        private class NullProgressLogger : IProgressLogger
        {
            /// <summary>
            /// The private constructor means Instance is the only object of this type.
            /// </summary>
            private NullProgressLogger()
            {
            }

            public void LogFail(string modelDocId, IEntity entity, Exception exception)
            {
            }

            public void LogProgress(string modelDocId, IEntity entity, Progress progress, Dictionary<string, object>? state = null)
            {
            }

            public void LogSuccess(string modelDocId, IEntity entity, long rowCount)
            {
            }

            public static readonly NullProgressLogger Instance = new();
        }
    }
}
