/*
 * Fans each progress event out to every provider's logger in a ProgressLoggerProviderCollection.
 * CreateLogger asks each provider registered at that moment for a logger and keeps the array. Each
 * logging call then forwards to those loggers in order.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing
{
    internal class AggregateProgressLoggerProvider : IProgressLoggerProvider
    {
        private readonly ProgressLoggerProviderCollection? _collection;


        public AggregateProgressLoggerProvider(ProgressLoggerProviderCollection collection)
        {
            _collection = collection;
        }

        public IProgressLogger CreateLogger()
        {
            // Takes a snapshot: providers added to the collection later are not reached by this
            // logger.
            return new AggregateProgressLogger(
                _collection!.Providers.Select(p => p.CreateLogger()).ToArray()
            );
        }

        public void Dispose()
        {
            // Disposes the collection's providers, not the collection itself.
            foreach (var provider in _collection!.Providers)
            {
                provider.Dispose();
            }
        }

        private class AggregateProgressLogger : IProgressLogger
        {
            private IProgressLogger[] _loggers;

            public AggregateProgressLogger(IProgressLogger[] loggers)
            {
                _loggers = loggers;
            }

            public void LogFail(string modelDocId, IEntity entity, Exception exception)
            {
                // Called in order with no catch, so an exception from one logger stops delivery to
                // the ones after it.
                foreach (var logger in _loggers)
                {
                    logger.LogFail(modelDocId, entity, exception);
                }
            }

            public void LogProgress(string modelDocId, IEntity entity, Progress progress, Dictionary<string, object>? state = null)
            {
                foreach (var logger in _loggers)
                {
                    logger.LogProgress(modelDocId, entity, progress, state);
                }
            }

            public void LogSuccess(string modelDocId, IEntity entity, long rowCount)
            {
                foreach (var logger in _loggers)
                {
                    logger.LogSuccess(modelDocId, entity, rowCount);
                }
            }
        }
    }
}
