/*
 * Turns progress events into structured log messages through the ILogger it was given. Failures
 * are logged at Error level with the exception, and progress and success at Information level,
 * each naming the entity and model id.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing
{
    internal class SerilogProgressLoggerProvider : IProgressLoggerProvider
    {
        private readonly ILogger _logger;

        public SerilogProgressLoggerProvider(ILogger logger)
        {
            // Null logger input becomes a no-op logger, so loggers created here never hold null.
            _logger = logger ?? NullLogger<SerilogProgressLoggerProvider>.Instance;
        }

        public IProgressLogger CreateLogger()
        {
            // Each logger created writes through the same shared ILogger.
            return new SerilogProgressLogger(_logger);
        }

        public void Dispose()
        {
        }

        private class SerilogProgressLogger : IProgressLogger
        {
            private readonly ILogger _logger;

            public SerilogProgressLogger(ILogger logger)
            {
                _logger = logger ?? NullLogger<SerilogProgressLogger>.Instance;
            }

            public void LogFail(string modelDocId, IEntity entity, Exception exception)
            {
                _logger.LogError(exception, "refresh entity {entity} on model <{id}> failed", entity.Name, modelDocId);
            }

            public void LogProgress(string modelDocId, IEntity entity, Progress progress, Dictionary<string, object>? state = null)
            {
                // The state dictionary is not logged; only the entity name, the model id and the
                // progress value appear.
                _logger.LogInformation("refresh entity {entity} on model <{id}> at {progress}", entity.Name, modelDocId, progress);
            }

            public void LogSuccess(string modelDocId, IEntity entity, long rowCount)
            {
                // Named placeholders are filled in order, so entity, id and count bind to the
                // name, modelDocId and rowCount.
                _logger.LogInformation("refresh entity {entity} on model <{id}> successfully, row count: {count}", entity.Name, modelDocId, rowCount);
            }
        }
    }
}
