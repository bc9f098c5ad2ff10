/*
 * Runs as a scheduled local task that permanently removes documents left soft-deleted past a
 * configured retention period. ProcessAsync opens a local-admin session. If soft delete is
 * switched off, it purges every soft-deleted document and reports cancel; otherwise it pages
 * through documents deleted before the cutoff. Each document goes through HardDeleteDocument. That
 * method first has the owning plugin module delete the document, along with its draft and any
 * home-page pointer. Only if that succeeds does it remove Quartz jobs and stored schedules, flag
 * resource references as deleted and commit. Any exception escaping ProcessAsync's steps becomes a
 * fail response carrying the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Extensions;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Grapecity.Enterprise.Scheduler.Facade.Servicing.Schedule;
using Grapecity.Enterprise.Server;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Scheduler.Entities;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Belrovan.Server.InternalSchedule
{
    public class SoftDeletedCleanupProcessor : ILocalTaskProcessor, IDisposable
    {
        private readonly ILogger _logger;
        private readonly IConfiguration _configuration;
        private readonly IServiceProvider _serviceProvider;
        private readonly IStorageSessionFactory _sessionFactory;

        public SoftDeletedCleanupProcessor(
            IServiceProvider serviceProvider,
            IConfiguration configuration,
            IStorageSessionFactory storageSessionFactory,
            ILogger<SoftDeletedCleanupProcessor> logger)
        {
            _serviceProvider = serviceProvider;
            _sessionFactory = storageSessionFactory;
            _logger = logger;
            _configuration = configuration;
        }

        /// <summary>
        /// Returns no readable result, and HandleComplete and Dispose also do nothing, so all of
        /// the work lives in ProcessAsync.
        /// </summary>
        public Task<IReadResultDirective> GetResult(
            TaskRequestMessage task,
            TaskResponseMessage response,
            CancellationToken token)
        {
            return Task.FromResult<IReadResultDirective>(NullResultDirective.Instance);
        }

        public Task HandleComplete(TaskResponseMessage result)
        {
            return Task.CompletedTask;
        }

        public async Task<TaskResponseMessage> ProcessAsync(TaskRequestMessage task, CancellationToken token)
        {
            try
            {
                // Cancellation is checked only here, before any work; once cleanup starts it runs
                // to the end even if the token fires later.
                if (token.IsCancellationRequested)
                {
                    _logger.LogInformation($"Task history cleanup task '{task.ID}' was canceled.");
                    return task.CreateCancelResponse();
                }

                using var adminSession = _sessionFactory.OpenSession(Users.LocalAdmin);
                // When this returns true it has already purged every soft-deleted document
                // regardless of age, and the task then reports cancel rather than success.
                var isSoftDeleteDisabled = await SoftDeleteFeatureIsDisabled(adminSession);
                if (isSoftDeleteDisabled)
                {
                    return task.CreateCancelResponse();
                }

                var retentionTime = _configuration[Grapecity.Enterprise.Server.ConfigurationKeys.SoftDelete_RetentionTime];
                // A missing, non-integer or negative setting throws, and the outer catch turns
                // that into a fail response.
                if (!int.TryParse(retentionTime, out var retentionDays) || retentionDays < 0)
                {
                    throw new InvalidOperationException("Soft-delete retention time not available [" + retentionTime + "]");
                }

                // With "7" the cutoff is local now minus seven days, so only documents whose
                // DeletedAt precedes it qualify; "0" makes every document deleted before now
                // eligible.
                var expirationTime = DateTime.Now.AddDays(-retentionDays);

                // Documents are fetched in batches of 100 until a batch comes back short. A
                // document that HardDeleteDocument declines (no plugin module, or system reserved)
                // stays soft-deleted and matches again, so such documents are skipped in later
                // queries.
                var skippedCount = 0;
                do
                {
                    var docList = await adminSession
                        .AsAsync<Envelope<Document>>(
                            adminSession.QuerySoftDeleted<Document>()
                                .Where(d => d.DeletedAt < expirationTime)
                                .Skip(skippedCount)
                                .Take(100))
                        .ToListAsync();

                    foreach (var d in docList)
                    {
                        if (!await HardDeleteDocument(adminSession, d))
                        {
                            // Example: if the first batch of 100 holds 3 declined documents, the
                            // next query uses Skip(3), because the 97 removed ones no longer
                            // match.
                            skippedCount++;
                        }
                    }

                    // A short batch, an empty one included, means no more expired documents
                    // remain.
                    if (docList.Count < 100)
                    {
                        break;
                    }
                }
                while (true);

                return task.CreateSuccessResponse();
            }
            catch (Exception ex)
            {
                // Query errors and a bad retention value end up here, but a failing plugin delete
                // does not, because HardDeleteDocumentFunc turns it into false.
                return task.CreateFailResponse(new TaskError { Exception = ex.Message });
            }
        }

        private async Task<bool> SoftDeleteFeatureIsDisabled(IStorageSession adminSession)
        {
            var softDeleteEnable = _configuration[ConfigurationKeys.SoftDelete_Enable];
            // A missing or unparsable value leaves enable false, so the feature counts as disabled
            // and the full purge below runs.
            bool.TryParse(softDeleteEnable, out var enable);

            if (enable)
            {
                return false;
            }

            // When soft-delete is disabled, hard delete all softdeleted documents that were created when the feature was enabled
            var softDeletedDocs = await adminSession
                .AsAsync<Envelope<Document>>(
                    adminSession.QuerySoftDeleted<Document>())
                .ToListAsync();

            foreach (var doc in softDeletedDocs)
            {
                // Declined documents are ignored here; they stay soft-deleted and are tried again
                // on every later run.
                await HardDeleteDocument(adminSession, doc);
            }

            return true;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Returns false when the plugin step declines, leaving schedules and references untouched.
        /// Only after the document itself is deleted are its Quartz jobs, ScheduledTaskEntity rows
        /// and resource references handled, and ApplyChangesAsync then commits those changes
        /// together.
        /// </summary>
        private async Task<bool> HardDeleteDocument(IStorageSession adminSession, Envelope<Document> document)
        {
            var documentId = document.Id;

            var result = await HardDeleteDocumentFunc(adminSession, document);
            if (!result)
            {
                return false;
            }

            var quartzScheduler = _serviceProvider.GetRequiredService<IQuartzScheduler>();
            DeleteQuartzTask(documentId, quartzScheduler);

            var taskIds = await adminSession
                    .AsAsync<string>(adminSession.Query<ScheduledTaskEntity>()
                        .Where(s => s.Value.DocumentId == documentId)
                        .Select(s => s.Id))
                    .ToListAsync();

            foreach (var taskId in taskIds)
            {
                await adminSession.DeleteAsync<ScheduledTaskEntity>(taskId);
            }

            await DeleteResourceReferences(adminSession, new List<string> { documentId });
            await adminSession.ApplyChangesAsync();

            return true;
        }

        private async Task<bool> HardDeleteDocumentFunc(IStorageSession adminSession, Envelope<Document> document)
        {
            var documentId = document.Id;
            var documentType = document.Value.DocumentType;

            var pluginRepository = _serviceProvider.GetRequiredService<PluginRepository>();
            // The first plugin whose module lists the document type as a key, compared ordinally,
            // owns the delete. Documents of unknown types, or marked system reserved, are never
            // hard-deleted.
            var module = pluginRepository.Plugins.FirstOrDefault(x => x.Module.DocumentTypes.Any(y => string.Equals(y.Key, documentType)))?.Module;
            if (module == null || document.Value.IsSystemReserved == true)
            {
                return false;
            }

            try
            {
                module.DeleteDocument(adminSession, documentId);

                // Delete draft
                await DeleteDocumentDraftByDocumentId(adminSession, documentId);

                // If this document is set as UserHome, need reset to null
                var userKey = adminSession.CurrentUser.Key;
                // Only the session's own user record, looked up by that user's key, is checked for
                // a home-document pointer to this id.
                var user = await adminSession.ReadCacheOrFetchAsync<UserInfo>("UserKey", userKey);
                if (user != null && user.Value.UserHomeDocumentId == documentId)
                {
                    user.Value.UserHomeDocumentId = null;
                    await adminSession.UpdateAsync(user, null, null, false);
                    await adminSession.ApplyChangesAsync();
                }

                return true;
            }
            catch (Exception)
            {
                // Any failure in the module delete, the draft cleanup or the user update reports
                // the document as declined, so the caller counts it as skipped.
                return false;
            }
        }

        private async Task<bool> DeleteResourceReferences(
            IStorageSession session,
            List<string> documentIds)
        {
            // Only references whose Deleted is explicitly false and whose DocumentId is in the
            // list match; references with a null Deleted are left as they are.
            var resourceRefs = await session
                .AsAsync<Envelope<ResourceReference>>(session.Query<ResourceReference>().Where(dr => dr.Value.Deleted.HasValue && !dr.Value.Deleted.Value && documentIds.Contains(dr.Value.DocumentId)))
                .ToListAsync();

            resourceRefs.ForEach(r => r.Value.Deleted = true);
            foreach (var rr in resourceRefs)
            {
                await session.UpdateAsync(rr, null, null, true);
            }

            return true;
        }

        private async Task<bool> DeleteDocumentDraftByDocumentId(IStorageSession adminSession, string documentId)
        {
            // The document-to-draft mapping is looked up by DocumentId; without one there is no
            // draft, and nothing is removed.
            var drfc = await adminSession.ReadCacheOrFetchAsync<DocumentToDraftRef>("DocumentId", documentId);
            if (drfc == null)
            {
                return false;
            }

            var lstDraftReferences = await adminSession.AsAsync<Envelope<DocumentDraftReference>>(adminSession.Query<DocumentDraftReference>()
                .Where(m => m.Value.DocumentId == drfc.Value.DraftId)).ToListAsync();

            var lstDraftPublishRequests = await adminSession.AsAsync<Envelope<PublishRequest>>(adminSession.Query<PublishRequest>()
                .Where(pr => pr.Value.DraftId == drfc.Value.DraftId && pr.Value.Status == PublishRequestStatus.Todo)).ToListAsync();

            var draftEnv = await adminSession.FetchAsync<DocumentDraft>(drfc.Value.DraftId);

            foreach (var refEnvelope in lstDraftReferences)
            {
                await adminSession.DeleteAsync(refEnvelope);
            }

            foreach (var prEnvelope in lstDraftPublishRequests)
            {
                await adminSession.DeleteAsync(prEnvelope);
            }

            if (drfc != null)
            {
                await adminSession.DeleteAsync(drfc);
            }

            if (draftEnv != null)
            {
                // The draft itself is deleted by id only when the earlier fetch found it.
                await adminSession.DeleteAsync<DocumentDraft>(drfc.Value.DraftId);
            }
            return true;
        }

        private static void DeleteQuartzTask(string documentId, IQuartzScheduler quartzScheduler)
        {
            // Each Quartz call is waited on synchronously, so jobs are removed one at a time
            // before HardDeleteDocument moves on to the stored schedule entities.
            var tasks = quartzScheduler.GetQuartzTaskListAsync(documentId).Result;
            foreach (var task in tasks)
            {
                quartzScheduler.RemoveJobAsync(task.TaskId).Wait();
            }
        }
    }
}
