/*
 * Builds two stage pipelines once at construction and runs one of them per request to load or
 * reload entity data. Each call creates a logging provider and a new context holding the schema
 * name, model id, token and incremental-entity statistics, then awaits the pipeline delegate on
 * that context. Exceptions are caught and turned into failure results for the entities still
 * usable, so callers get a pipeline result rather than an exception. The builders are kept so
 * their stage counts can size each new context.
 */
using System.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Context;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Features;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Pipelines;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Process;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Servicing;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Internal.Servicing;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Extensions;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities
{
    internal class MonetDbCacheFactory : IMonetDbCacheFactory
    {
        private readonly ILogger _logger;
        private readonly PipelineBuilderFactory _builderFactory;

        /// <summary>
        /// The builders are kept after Build so their StageCount is available when contexts are
        /// created.
        /// </summary>
        private PipelineBuilder _getDataBuilder;
        private PipelineBuilder _reloadBuilder;

        private StageCallDelegate _getDataFunc;
        private StageCallDelegate _reloadDataFunc;

        private readonly MonetDbNamePatcher _dbNamePatcher;

        public MonetDbCacheFactory(ILoggerFactory? loggerFactory, PipelineBuilderFactory builderFactory, MonetDbNamePatcher dbNamePatcher)
        {
            _dbNamePatcher = dbNamePatcher;
            _logger = loggerFactory?.CreateLogger<MonetDbCacheFactory>() ?? NullLogger<MonetDbCacheFactory>.Instance;
            _builderFactory = builderFactory;
            // Both pipelines are built once here, and every GetData and ReloadData call reuses the
            // resulting delegates.
            BuildGetDataPipeline();
            BuildReloadDataPipeline();
        }

        private void BuildGetDataPipeline()
        {
            _getDataBuilder = _builderFactory.CreateBuilder();
            // Stages run in the order they are registered, starting with ReadRemoteData and ending
            // with ExecuteMonetDbSql.
            _getDataFunc = _getDataBuilder
                .UsePipelineService<ReadRemoteData>()
                .UsePipelineService<Transform>()
                .UsePipelineService<WriteToLocalFile>()
                .UsePipelineService<FindMonetDbNode>()
                .UsePipelineService<DataStatisticsProfiler>()
                .UsePipelineService<TransportFiles>()
                .UsePipelineService<GenerateGetDataMonetDbSql>()
                .UsePipelineService<ExecuteMonetDbSql>()
                .Build();
        }

        private void BuildReloadDataPipeline()
        {
            _reloadBuilder = _builderFactory.CreateBuilder();
            // Here FindMonetDbNode and DataStatisticsProfiler run before the data is read.
            // FindMonetDbNode appears again after WriteToLocalFile, and
            // GenerateReloadDataMonetDbSql replaces the get-data SQL stage.
            _reloadDataFunc = _reloadBuilder
                .UsePipelineService<FindMonetDbNode>()
                .UsePipelineService<DataStatisticsProfiler>()
                .UsePipelineService<ReadRemoteData>()
                .UsePipelineService<Transform>()
                .UsePipelineService<WriteToLocalFile>()
                .UsePipelineService<FindMonetDbNode>()
                .UsePipelineService<TransportFiles>()
                .UsePipelineService<GenerateReloadDataMonetDbSql>()
                .UsePipelineService<ExecuteMonetDbSql>()
                .Build();
        }

        public async Task<IPipelineResult> GetData(ModelId modelId, IEntity[] entities, IReadOnlyList<IIncrementalEntity> incrementalEntities, CancellationToken cancellationToken, IProgressLoggerProvider[]? providers = null, IEnumerable<Claim>? userClaims = null, bool forceAsync = false)
        {
            // When forceAsync is false this step completes synchronously, and the pipeline starts
            // on the caller's thread.
            await SwitchToAsync(forceAsync).ConfigureAwait(false);

            var provider = CreateLoggerProvider(providers, _logger);
            
            // The context declared with using var is disposed at the end of this block, before the
            // provider it logs through.
            using (provider)
            {
                using var context =
                    GetDataContext.CreateInstance(_getDataBuilder.StageCount, entities, provider.CreateLogger(),
                        userClaims);
                context.SchemaName = _dbNamePatcher.PatchSchemaName(modelId);
                context.ModelId = modelId;
                context.Token = cancellationToken;
                // Incremental entities reach later stages as an IDataStatisticsFeature in the
                // context's feature collection.
                context.Features.Set<IDataStatisticsFeature>(new DataStatisticsFeature(incrementalEntities));

                try
                {
                    await _getDataFunc(context).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    // The exception is not rethrown. Each entity still usable gets a fail result
                    // and a fail log entry; the result is tagged with the stage type when the
                    // exception is a NextPipelineStageException and with null otherwise. ToList
                    // takes a copy so the loop walks a fixed set even if adding failures changes
                    // the usable entities.
                    foreach (var item in context.UsableEntities.ToList())
                    {
                        context.AddFailResult(item, e, (e as NextPipelineStageException)?.MiddleWare);
                        context.LogFail(item, e);
                    }
                }

                return context.GetResult();
            }
        }

        private static IProgressLoggerProvider CreateLoggerProvider(IProgressLoggerProvider[]? providers, ILogger logger)
        {
            // A null array becomes a single NullProgressLoggerProvider, and the Serilog provider
            // wrapping the logger is always appended. For example, null gives two providers and an
            // aggregate, while an empty array gives one and the Serilog provider is returned
            // directly.
            providers ??= new IProgressLoggerProvider[] { new NullProgressLoggerProvider() };
            providers = providers.Append(new SerilogProgressLoggerProvider(logger)).ToArray();

            if (providers.Length == 1)
            {
                return providers.First();
            }
            
            var collection = new ProgressLoggerProviderCollection();
            foreach (var i in providers)
            {
                collection.AddProvider(i);
            }

            return new AggregateProgressLoggerProvider(collection);
        }

        public async Task<IPipelineResult> ReloadData(ModelId modelId, IEntity[] entities, IReadOnlyList<IIncrementalEntity> incrementalEntities, CancellationToken cancellationToken, IProgressLoggerProvider[]? providers = null, IEnumerable<Claim>? userClaims = null, bool forceAsync = false, bool waitingForLock = false, bool rebuild = false)
        {
            await SwitchToAsync(forceAsync).ConfigureAwait(false);

            var provider = CreateLoggerProvider(providers, _logger);

            using (provider)
            {
                using var context =
                    ReloadDataContext.CreateInstance(_reloadBuilder.StageCount, entities, provider.CreateLogger(), userClaims, waitingForLock ,rebuild);
                context.SchemaName = _dbNamePatcher.PatchSchemaName(modelId);
                context.ModelId = modelId;
                context.Token = cancellationToken;
                context.Features.Set<IDataStatisticsFeature>(new DataStatisticsFeature(incrementalEntities));

                try
                {
                    // When rebuild is set, the full get-data pipeline runs on the reload context
                    // instead of the reload pipeline.
                    if (rebuild)
                        await _getDataFunc(context).ConfigureAwait(false);
                    else
                        await _reloadDataFunc(context).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    foreach (var item in context.UsableEntities.ToList())
                    {
                        context.AddFailResult(item, e, (e as NextPipelineStageException)?.MiddleWare);
                        context.LogFail(item, e);
                    }
                }

                return context.GetResult();
            }
        }

        private async Task SwitchToAsync(bool switchToAsync)
        {
            // Returning before any await keeps the call synchronous. Only forceAsync awaits the
            // switch to TaskScheduler.Default.
            if (!switchToAsync)
                return;

            await TaskScheduler.Default.SwitchTo(true);
        }
    }
}
