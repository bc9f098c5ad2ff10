using System;
using System.Data.Common;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Schedule;
using Microsoft.Extensions.Logging;
using Document = Grapecity.Enterprise.Server.Storage.Document;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    /// <summary>
    /// The scheduled "data-source" task: extracts the data of the data source document the task names
    /// again, into the version after the current one, and points the document at the new tables, as an
    /// update of the data source does.
    /// </summary>
    internal class DataSourceExtractProcessor : ILocalTaskProcessor
    {
        private readonly IStorageSessionFactory _sessionFactory;
        private readonly IProviderManagerFactory _providerManagerFactory;
        private readonly DataExtractionConfig _extractionConfig;
        private readonly ILogger _logger;

        public DataSourceExtractProcessor(IStorageSessionFactory sessionFactory, IProviderManagerFactory providerManagerFactory,
            DataExtractionConfig extractionConfig, ILogger<DataSourceExtractProcessor> logger)
        {
            _sessionFactory = sessionFactory;
            _providerManagerFactory = providerManagerFactory;
            _extractionConfig = extractionConfig;
            _logger = logger;
        }

        public async Task<TaskResponseMessage> ProcessAsync(TaskRequestMessage task, CancellationToken token)
        {
            string dsfId = null;
            try
            {
                using var session = _sessionFactory.OpenSession(Users.LocalAdmin);
                var docEnv = await session.GetAsync<Document>(task.DocumentId);
                if (docEnv == null)
                {
                    return task.CreateFailResponse(new TaskError { Message = $"Data source '{task.DocumentId}' does not exist." });
                }
                var dataSourceDoc = await session.GetAttachmentContentAsync<Document, DataSourceDocument>(docEnv);
                // The stored string carries the prefix of the tables extracted last; the source is the rest.
                var builder = new DbConnectionStringBuilder { ConnectionString = dataSourceDoc.ConnectionString };
                builder.Remove("TablePrefix");
                // A file data source is read from its uploaded file, held in memory while it is extracted.
                dsfId = DataSourceFileHelper.GetDataSourceFileIdFromConnectionString(builder.ConnectionString);
                if (dsfId != null)
                {
                    using var fileStream = await session.GetAttachmentContentAsync<DataSourceFile>(dsfId);
                    var content = new MemoryStream();
                    await fileStream.CopyToAsync(content, token);
                    content.Position = 0;
                    DataSourceFileHelper.FileContentDict.AddOrUpdate(dsfId, content);
                }
                var extractToVersion = docEnv.Version + 1;
                var datasetManager = new DatasetManager(new DataProviderManager(_providerManagerFactory, _extractionConfig));
                datasetManager.ExtractData(new DataSourceInfo
                {
                    Id = docEnv.Id,
                    Name = docEnv.Value.Title,
                    Provider = dataSourceDoc.Provider,
                    ConnectionString = builder.ConnectionString
                }, extractToVersion);

                dataSourceDoc.ConnectionString = $"TablePrefix={docEnv.Id}V{extractToVersion};{builder.ConnectionString}";
                var attachmentId = await session.UploadAttachmentAsync<Document, DataSourceDocument>(dataSourceDoc);
                await session.UpdateAsync(docEnv, attachmentId);
                await session.ApplyChangesAsync();
                _logger?.LogInformation("Extracted the data of data source {id}.", docEnv.Id);
                return task.CreateSuccessResponse();
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Extracting the data of data source {id} failed.", task.DocumentId);
                return task.CreateFailResponse(new TaskError { Message = ex.Message, Exception = ex.ToString() });
            }
            finally
            {
                if (dsfId != null)
                {
                    DataSourceFileHelper.FileContentDict.TryRemove(dsfId);
                }
            }
        }

        public Task<IReadResultDirective> GetResult(TaskRequestMessage task, TaskResponseMessage response, CancellationToken token)
        {
            return Task.FromResult<IReadResultDirective>(NullResultDirective.Instance);
        }

        public Task HandleComplete(TaskResponseMessage result)
        {
            return Task.CompletedTask;
        }

        public void Dispose()
        {
        }
    }
}
