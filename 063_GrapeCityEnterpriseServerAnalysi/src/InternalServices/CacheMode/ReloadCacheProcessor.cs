using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Schedule;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities;
using GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models;
using GrapeCity.Enterprise.Server.AnalysisModel.Exceptions;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Logging;
using Document = Grapecity.Enterprise.Server.Storage.Document;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices.CacheMode
{
    /// <summary>
    /// The scheduled "data-model-reload-cache" task: reloads the MonetDB cache of the model document
    /// the task names, under the claims the task was scheduled with. The "rebuild" option rebuilds
    /// the cache instead of an ordinary reload.
    /// </summary>
    internal class ReloadCacheProcessor : ILocalTaskProcessor
    {
        private readonly IMonetDbCacheFactory _cacheFactory;
        private readonly IStorageSessionFactory _sessionFactory;
        private readonly ILogger _logger;

        public ReloadCacheProcessor(IMonetDbCacheFactory cacheFactory, IStorageSessionFactory sessionFactory, ILoggerFactory loggerFactory)
        {
            _cacheFactory = cacheFactory;
            _sessionFactory = sessionFactory;
            _logger = loggerFactory?.CreateLogger<ReloadCacheProcessor>();
        }

        public void Dispose()
        {
        }

        public Task<IReadResultDirective> GetResult(TaskRequestMessage task, TaskResponseMessage response, CancellationToken token)
        {
            return Task.FromResult(NullResultDirective.Instance as IReadResultDirective);
        }

        public Task HandleComplete(TaskResponseMessage result)
        {
            return Task.CompletedTask;
        }

        public async Task<TaskResponseMessage> ProcessAsync(TaskRequestMessage task, CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return task.CreateCancelResponse();
            }

            var modelDocId = task.DocumentId;
            try
            {
                IDataAnalysisModel dataModel;
                using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
                {
                    var doc = await session.GetAsync<Document>(modelDocId);
                    if (doc == null)
                    {
                        return task.CreateFailResponse(new TaskError { Message = $"Data model '{modelDocId}' does not exist." });
                    }
                    dataModel = await session.GetAttachmentContentAsync<Document, IDataAnalysisModel>(doc);
                }

                var reloaded = await _cacheFactory.ReloadData(
                    new ModelId
                    {
                        ModelDocumentId = modelDocId,
                        FixedModelDocumentId = "N" + modelDocId
                    },
                    dataModel.Model.Entities.ToArray(),
                    dataModel.IncrementalEntities,
                    token,
                    users: task.Claims,
                    rebuild: task.Options.GetValue("rebuild", false));
                _logger?.LogInformation("Reloaded the cache of data model '{id}'.", modelDocId);
                // Each entity's result under its id, as the batch rebuild reads them: its row count, or
                // a TaskError with the code its exception carries (ReloadDataFailed when it has none).
                var response = task.CreateSuccessResponse();
                foreach (var entity in reloaded.EntityResults)
                {
                    response.Result[entity.Entity.Id] = entity.IsCompletedSuccessfully ? entity.RowCount : new TaskError
                    {
                        ErrorCode = entity.Exception?.Data["_errorCode"] as int? ?? AnalysisControllerException.ControllerErrorCodes.ReloadDataFailed,
                        Message = entity.Exception?.Message,
                        Exception = entity.Exception?.ToString()
                    };
                }
                return response;
            }
            catch (OperationCanceledException)
            {
                return task.CreateCancelResponse();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Failed to reload the cache of data model '{id}'.", modelDocId);
                return task.CreateFailResponse(new TaskError { Message = ex.Message, Exception = ex.ToString() });
            }
        }
    }
}
