/*
 * Implements GraphQL mutation resolvers that soft delete, restore and hard delete documents,
 * singly or in batches. Soft delete marks document-reference revisions as removed, pauses the
 * document's scheduled tasks and deletes the document in the storage session; restore reverses
 * those steps through RestoreDeletedDocument. Hard delete validates the request in the public
 * HardDeleteDocument overload and hands removal to the plugin module that owns the document type,
 * then clears drafts, the caller's home document setting, Quartz jobs, stored task entities and
 * resource references. Changes stay pending until ApplyChanges is called on the caller's session
 * or on the LocalAdmin impersonated session.
 */
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Scheduler.Entities;
using Grapecity.Enterprise.Server.Scheduler.Execution;
using Grapecity.Enterprise.Server.Scheduler.Schedule;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Services.AuditLogService;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GraphQL;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using static Grapecity.Enterprise.Server.Controllers.GraphQl.Mutations;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    /// <summary>
    /// Resolvers read their arguments from the GraphQL field context and take the storage session,
    /// services and logger from the QueryContext; failures for individual documents are added to
    /// context.Errors instead of thrown, so one request can report partial results.
    /// </summary>
    public static class MutationsAboutDeleteDocument
    {
        /// <summary>
        /// Resolver for a single hard delete. With permanent set, only a document already soft
        /// deleted can be removed; a live document found by Fetch makes it return null without
        /// adding an error. Returns the id on success and also when the document is not found (with
        /// an error recorded), and null when validation or deletion fails.
        /// </summary>
        public static string HardDeleteDocument(IResolveFieldContext<object> context)
        {
            var permanent = context.GetArgument<bool>("permanent");
            string documentId = context.GetArgument<string>("documentId");

            var force = context.GetArgument<bool>("force");
            var queryContext = context.GetQueryContext() as QueryContext;

            var session = queryContext.StorageSession;
            // If Fetch finds nothing, the soft-deleted documents are searched next, so a document
            // in either state can be hard deleted.
            Envelope<Document> document = session.Fetch<Document>(documentId);
            var serviceProvider = queryContext.Services;

            if (permanent && document != null)
            {
                return null;
            }
            if (document == null)
            {
                document = session.QuerySoftDeleted<Document>().Where(d => d.Id == documentId)
                    .FirstOrDefault();
                if (document == null)
                {
                    context.Errors.Add(new CustomGraphQLExecutionError((int)GraphqlErrorCode.DocumentNotFoundException, "Document not found.", new Dictionary<string, object>()
                    {
                        {"documentProperty", documentId }
                    }));

                    //  Just want to have one GraphQL query can delete a lot of Document, some of them successed and some of them failed can get failed-document-information back to client
                    return documentId;
                }
            }

            (string Title, string DocumentType, int Version) documentTuple = new(document.Value.Title, document.Value.DocumentType, document.Version);

            // The title, type and version used for the audit entry are read before this call
            // removes the document through its plugin module; on failure the private overload has
            // already added an error to context.Errors, so null is returned without touching
            // related records.
            bool hardDeleteResult = HardDeleteDocument(documentId, context, session, force, permanent);
            if (!hardDeleteResult)
            {
                return null;
            }

            var quartzScheduler = serviceProvider.GetRequiredService<IQuartzScheduler>();

            // Drafts and the UserInfo home-document setting are changed through a LocalAdmin
            // impersonated session, while task deletions, resource references and the audit log go
            // through the caller's session; both must be applied for the delete to be complete.
            using (IStorageSession adminSession = session.Impersonate(Users.LocalAdmin))
            {
                UpdateDocumentRelatedRecords(documentId, session, adminSession, quartzScheduler);

                //Delete Scheduled Task Which had Been Soft Deleted.
                List<string> needDeletedTaskIds = session.Query<ScheduledTaskEntity>().Where(s => s.Value.DocumentId == documentId).Select(s => s.Id).ToList();
                // Only stored task entities are removed here; their Quartz jobs were already
                // removed by UpdateDocumentRelatedRecords.
                foreach (var taskId in needDeletedTaskIds)
                {
                    session.Delete<ScheduledTaskEntity>(taskId);
                }

                //Delete Resource Reference.
                DeleteResourceReferences(session, new List<string>() { documentId });

                AuditLogImpl.AddDocumentAuditLog(session, queryContext.Services, "Delete", documentId, documentTuple.Title, documentTuple.DocumentType, documentTuple.Version.ToString(), "Document hard deleted successfully", false);
                // The caller's session is applied first and the admin session second, both inside
                // the using block so the admin session is still open when applied.
                session.ApplyChanges();
                adminSession.ApplyChanges();
                queryContext.Logger.LogInformation("Hard delete document {@Document} successfully", document);

                return documentId;
            }
        }
        /// <summary>
        /// Batch hard delete with all-or-nothing follow-up: each id goes through the private
        /// HardDeleteDocument, which records errors instead of throwing. Only when every id
        /// succeeded are related records cleaned and the sessions applied; with three ids where the
        /// second is referenced elsewhere, two succeed, 2 != 3, and an empty list is returned
        /// without ApplyChanges being called here. No audit entry or log line is written on this
        /// path.
        /// </summary>
        public static List<string> HardDeleteDocuments(IResolveFieldContext<object> context)
        {
            var permanent = context.GetArgument<bool>("permanent");
            List<string> documentIds = context.GetArgument<List<string>>("documentIds");
            var force = context.GetArgument<bool>("force");
            var queryContext = context.GetQueryContext();

            var session = queryContext.StorageSession;
            List<string> deletedSuccessedId = new();
            foreach (var documentId in documentIds)
            {
                if (HardDeleteDocument(documentId, context, session, force, permanent))
                {
                    deletedSuccessedId.Add(documentId);
                }
            }

            if (deletedSuccessedId.Count == documentIds.Count)
            {
                var quartzScheduler = queryContext.Services.GetRequiredService<IQuartzScheduler>();
                using (IStorageSession adminSession = session.Impersonate(Users.LocalAdmin))
                {
                    foreach (var documentId in deletedSuccessedId)
                    {
                        UpdateDocumentRelatedRecords(documentId, session, adminSession, quartzScheduler);
                    }

                    // job about delete
                    List<string> needDeletedTaskIds = session.Query<ScheduledTaskEntity>().Where(s => documentIds.Contains(s.Value.DocumentId)).Select(s => s.Id).ToList();
                    foreach (var taskId in needDeletedTaskIds)
                    {
                        session.Delete<ScheduledTaskEntity>(taskId);
                    }
                    // Delete Resource Reference.
                    DeleteResourceReferences(session, documentIds);

                    session.ApplyChanges();
                    adminSession.ApplyChanges();
                    return deletedSuccessedId;
                }
            }
            else
            {
                return new List<string>();
            }
        }
        /// <summary>
        /// Restores one soft-deleted document and applies the session only when
        /// RestoreDeletedDocument reports success; otherwise it returns null and applies nothing
        /// here.
        /// </summary>
        public static string RestoreSoftDeletedDocument(IResolveFieldContext<object> context)
        {
            string documentId = context.GetArgument<string>("documentId");
            var queryContext = (context.GetQueryContext() as QueryContext);

            var session = queryContext.StorageSession;

            if (RestoreDeletedDocument(context, session, documentId))
            {
                session.ApplyChanges();

                return documentId;
            }
            return null;
        }
        /// <summary>
        /// Unlike the batch deletes, restore is per document: ids not found among soft-deleted
        /// documents are skipped without an error, the rest are restored, and the session is
        /// applied once for whatever succeeded, even when nothing did.
        /// </summary>
        public static List<string> RestoreSoftDeletedDocuments(IResolveFieldContext<object> context)
        {
            var documentIds = context.GetArgument<List<string>>("documentIds");
            var queryContext = (context.GetQueryContext() as QueryContext);

            var session = queryContext.StorageSession;
            var result = new List<string>();
            foreach (var documentId in documentIds)
            {
                if (RestoreDeletedDocument(context, session, documentId))
                {
                    result.Add(documentId);
                }
            }
            session.ApplyChanges();

            return result;
        }
        /// <summary>
        /// Soft deletes one document fetched with Get. Unless force is set, a document that other
        /// documents point at through DocumentReference is refused with an error listing the
        /// referencing titles.
        /// </summary>
        public static string SoftDeleteDocument(IResolveFieldContext<object> context)
        {
            string documentId = context.GetArgument<string>("documentId");
            var force = context.GetArgument<bool>("force");
            var queryContext = context.GetQueryContext() as QueryContext;

            var session = queryContext.StorageSession;
            Envelope<Document> document = session.Get<Document>(documentId);

            if (!force)
            {
                // The Any test runs before GetMasterDocInfos does the join; references whose
                // master document is not returned by that join yield an empty list and do not
                // block the delete.
                bool hasReference = session.Query<DocumentReference>().Where(dr => dr.Value.RefId == documentId).Any();
                if (hasReference)
                {
                    var docInfos = GetMasterDocInfos(session, documentId);
                    if (docInfos != null && docInfos.Count > 0)
                    {
                        var refNames = string.Join(", ", docInfos.Select(d => d.Title));
                        context.Errors.Add(new CustomGraphQLExecutionError((int)GraphqlErrorCode.DocumentDeletingTitleHasReference, "The document is referenced by other document.", new Dictionary<string, object>()
                    {
                        {"documentTitle", document.Value.Title },
                        {"documentRefNames", refNames }
                    }));
                        return null;
                    }
                }
            }

            // Reference revisions are marked removed and tasks paused before the document itself
            // is deleted, and all of it is applied together with the audit entry in one
            // ApplyChanges call.
            DeleteDocumentsRevision(session, new List<string>() { documentId });

            var quartzScheduler = queryContext.Services.GetService<IQuartzScheduler>();
            DisableTask(documentId, quartzScheduler, session);
            session.Delete<Document>(documentId);

            AuditLogImpl.AddDocumentAuditLog(session, queryContext.Services, "Soft Delete", documentId, document.Value.Title, document.Value.DocumentType, document.Version.ToString(), "Document soft deleted successfully", false);
            session.ApplyChanges();
            queryContext.Logger.LogInformation("Soft delete document {@Document} successfully", document);
            return documentId;
        }

        /// <summary>
        /// Batch soft delete. Each live document is checked for references unless force is set;
        /// referenced ones get an error and are skipped, and ids with no live document are skipped
        /// silently. session.Delete is queued as each one passes, but revisions, tasks, audit
        /// entries and ApplyChanges follow only when every id passed; otherwise an empty list is
        /// returned and ApplyChanges is not called here.
        /// </summary>
        public static List<string> SoftDeleteDocuments(IResolveFieldContext<object> context)
        {
            var documentIds = context.GetArgument<List<string>>("documentIds");
            var force = context.GetArgument<bool>("force");
            var queryContext = context.GetQueryContext() as QueryContext;

            var session = queryContext.StorageSession;
            List<Envelope<Document>> documents = new List<Envelope<Document>>() { };
            foreach (var documentId in documentIds)
            {
                var document = session.Fetch<Document>(documentId);
                if (document != null)
                {

                    if (!force)
                    {
                        bool hasReference = session.Query<DocumentReference>().Where(dr => dr.Value.RefId == documentId).Any();
                        if (hasReference)
                        {
                            var masterDocs = GetMasterDocInfos(session, documentId);
                            if (masterDocs != null && masterDocs.Count > 0)
                            {
                                var refNames = string.Join(", ", masterDocs.Select(d => d.Title));
                                context.Errors.Add(new CustomGraphQLExecutionError((int)GraphqlErrorCode.DocumentDeletingTitleHasReference, "The document is referenced by other document.", new Dictionary<string, object>()
                  {
                      {"documentTitle", document.Value.Title },
                      {"documentRefNames", refNames }
                  }));
                                continue;
                            }
                        }
                    }

                    session.Delete<Document>(documentId);
                    documents.Add(document);
                }
            }
            // For example, two ids where one is referenced and force is false leave
            // documents.Count at 1, so this branch is skipped.
            if (documents.Count == documentIds.Count)
            {
                DeleteDocumentsRevision(session, documentIds);

                var quartzScheduler = queryContext.Services.GetService<IQuartzScheduler>();

                foreach (var document in documents)
                {
                    if (document != null)
                    {
                        DisableTask(document.Id, quartzScheduler, session);

                        AuditLogImpl.AddDocumentAuditLog(session, queryContext.Services, "Soft Delete", document.Id, document.Value.Title, document.Value.DocumentType, document.Version.ToString(), "Document soft deleted successfully", false);
                        queryContext.Logger.LogInformation("Soft delete document {@Document} successfully", document);
                        // ApplyChanges runs once per document inside the loop, so the first call
                        // also applies everything queued earlier, including all deletions and the
                        // revision updates.
                        session.ApplyChanges();
                    }
                }
                return documentIds;
            }
            else
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Pauses the document's Quartz jobs, then marks each stored task that is currently active
        /// as inactive and sets Task.StatusBeforeSoftDeleted to true. RestoreDocumentTasks uses
        /// that flag to reactivate only tasks that were active before the soft delete; tasks
        /// already inactive or with IsActive null are left as they are. The async calls are blocked
        /// on with Result and Wait.
        /// </summary>
        private static void DisableTask(string documentId, IQuartzScheduler quartzScheduler, IStorageSession session)
        {
            var quartzTasks = quartzScheduler.GetQuartzTaskListAsync(documentId).Result;
            foreach (var quartzTask in quartzTasks)
            {
                quartzScheduler.PauseTaskAsync(quartzTask.TaskId, true).Wait();
            }

            var storageTasks = session.Query<ScheduledTaskEntity>().Where(t => t.Value.DocumentId == documentId).ToList();
            foreach (var task in storageTasks)
            {
                var taskDTO = task.Value.GetData();
                if (taskDTO.IsActive.HasValue && taskDTO.IsActive.Value == true)
                {
                    taskDTO.IsActive = false;
                    taskDTO.Task.StatusBeforeSoftDeleted = true;
                    task.Value.SetData(taskDTO);
                    session.Update(task);
                }
            }
        }

        /// <summary>
        /// Removes every Quartz job listed for the document; the stored ScheduledTaskEntity rows
        /// are deleted separately by the hard delete resolvers.
        /// </summary>
        private static void DeleteQuartzTask(string documentId, IQuartzScheduler quartzScheduler)
        {
            var quartzTasks = quartzScheduler.GetQuartzTaskListAsync(documentId).Result;
            foreach (var quartzTask in quartzTasks)
            {
                quartzScheduler.RemoveJobAsync(quartzTask.TaskId).Wait();
            }
        }

        /// <summary>
        /// Adapter used by the resolvers: it runs the public overload with the request's services
        /// and turns any exception into an entry in context.Errors plus a false result, so one
        /// failing document does not abort a batch. CustomGraphQLExecutionError instances are added
        /// unchanged; anything else becomes a GeneralInternalError carrying the exception message.
        /// </summary>
        private static bool HardDeleteDocument(string documentId, IResolveFieldContext<object> context, IStorageSession session,
            bool forceDelete, bool permanent = false)
        {
            try
            {
                var serviceProvider = (context.GetQueryContext() as QueryContext).Services;
                return HardDeleteDocument(documentId, session, serviceProvider, forceDelete, permanent);
            }
            catch (CustomGraphQLExecutionError ex)
            {
                context.Errors.Add(ex);
                return false;
            }
            catch (Exception e)
            {
                context.Errors.Add(new CustomGraphQLExecutionError((int)GraphqlErrorCode.GeneralInternalError, "Unknown error", new Dictionary<string, object>
                {
                    {"documentId",documentId },
                    {"internalErrorMessage",e.Message }
                }));

                return false;
            }

        }

        /// <summary>
        /// Cleans up records outside the document that point at it: drafts through the admin
        /// session, the caller's home document setting and Quartz jobs. It applies neither session;
        /// callers do that afterwards.
        /// </summary>
        public static void UpdateDocumentRelatedRecords(string documentId, IStorageSession session, IStorageSession adminSession, IQuartzScheduler quartzScheduler)
        {
            //Delete Document Draft.
            DocumentDraftService.DeleteByDocumentId(documentId, adminSession);
            //Set the user's home document empty.
            UpdateUserHomeDocument(documentId, session, adminSession);
            //Delete Quartz Task.
            DeleteQuartzTask(documentId, quartzScheduler);
        }

        /// <summary>
        /// Only the calling user's UserInfo is checked, read by the UserKey index with the
        /// session's current user key; the cleared value is written through the admin session and
        /// takes effect when that session is applied.
        /// </summary>
        private static void UpdateUserHomeDocument(string documentId, IStorageSession session, IStorageSession adminSession)
        {
            var userid = session.CurrentUser.Key;
            var envelope = session.ReadCacheOrFetch<UserInfo>("UserKey", userid);
            if (envelope != null && envelope.Value.UserHomeDocumentId == documentId)
            {
                envelope.Value.UserHomeDocumentId = null;
                adminSession.Update(envelope);
            }
        }

        /// <summary>
        /// Validates and performs the hard delete, throwing CustomGraphQLExecutionError for each
        /// refusal, in this order: empty id, lookup among live then soft-deleted documents, plugin
        /// module for the type, built-in flag, references. With permanent set, a live document
        /// returns false without an error, and the reference check is skipped. Returns true once
        /// the module's DeleteDocument succeeds.
        /// </summary>
        public static bool HardDeleteDocument(string documentId, IStorageSession session, IServiceProvider serviceProvider, bool forceDelete, bool permanent = false)
        {
            if (string.IsNullOrWhiteSpace(documentId)) throw new CustomGraphQLExecutionError((int)GraphqlErrorCode.GeneralEmptyParameter, "{parameter} is a required parameter.", new Dictionary<string, object>()
                    {
                        {
                            "parameter", "DocumentId"
                        }
                    });
            Envelope<Document> document = session.Query<Document>().FirstOrDefault(d => d.Id == documentId);

            if (permanent && document != null)
            {
                return false;
            }

            if (document == null)
            {
                document = session.QuerySoftDeleted<Document>().Where(d => d.Id == documentId)
                    .FirstOrDefault();
                if (document == null)
                {
                    throw new CustomGraphQLExecutionError((int)GraphqlErrorCode.DocumentNotFoundException, "Document not found.", new Dictionary<string, object>()
                    {
                        {
                            "documentProperty", documentId
                        }
                    });
                }
            }

            var documentType = document.Value.DocumentType;
            var title = document.Value.Title;

            var pluginRepository = serviceProvider.GetRequiredService<PluginRepository>();

            // The owning module is the first whose DocumentTypes has a key equal, by ordinal
            // comparison, to the document type; with no such module the document cannot be
            // deleted.
            var entity = pluginRepository.Modules.FirstOrDefault(x => x.DocumentTypes.Any(y => string.Equals(y.Key, documentType)));
            if (entity == null) throw new CustomGraphQLExecutionError((int)GraphqlErrorCode.DocumentTypeNotFound, "unknown/unregistered document Type.", new Dictionary<string, object>()
                    {
                        {
                            "documentTitle", title
                        },
                                {
                                    "documentType", documentType
                                }
                    });
            // IsSystemReserved is nullable; only an explicit true blocks deletion, and null is
            // treated like false.
            if (document.Value.IsSystemReserved == true) throw new CustomGraphQLExecutionError((int)GraphqlErrorCode.DeleteBuiltInDocument, "Built-in document can not be deleted.", new Dictionary<string, object>
                {
                    {"documentTitle",title }
                });

            if (!permanent)
            {
                if (!forceDelete)  // for delete warning dialog
                {
                    bool hasReference = session.Query<DocumentReference>().Where(dr => dr.Value.RefId == documentId).Any();
                    if (hasReference)
                    {
                        var docInfos = GetMasterDocInfos(session, documentId);
                        if (docInfos != null && docInfos.Count > 0)
                        {
                            var refNames = string.Join(", ", docInfos.Select(d => d.Title));

                            throw new CustomGraphQLExecutionError((int)GraphqlErrorCode.DocumentDeletingTitleHasReference, "The document is referenced by other document.", new Dictionary<string, object>()
                            {
                                {"documentTitle", title },
                                {"documentRefNames", refNames }
                            });
                        }
                    }
                }
            }

            // Storage exceptions from the module are mapped to GraphQL error codes: both
            // permission exceptions become NoPermissionForDeleting, EntityNotFoundException
            // becomes not found keyed by title, InvalidOperationException becomes
            // DeleteDefaultDocumentTheme, and anything else GeneralInternalError with its message.
            try
            {
                entity.DeleteDocument(session, documentId);
                return true;
            }
            catch (NoCollectionPermissionException)
            {
                throw new CustomGraphQLExecutionError((int)GraphqlErrorCode.NoPermissionForDeleting, "Document with title is denied.",
                    new Dictionary<string, object>()
                    {
                        {
                            "documentTitle", title
                        }
                    });
            }
            catch (NoEntityPermissionException)
            {
                throw new CustomGraphQLExecutionError((int)GraphqlErrorCode.NoPermissionForDeleting, "Document with title is denied.",
                    new Dictionary<string, object>()
                    {
                        {
                            "documentTitle", title
                        }
                    });
            }
            catch (EntityNotFoundException)
            {
                throw new CustomGraphQLExecutionError((int)GraphqlErrorCode.DocumentNotFoundException, "Document not found.",
                    new Dictionary<string, object>()
                    {
                        {
                            "documentProperty", title
                        }
                    });
            }
            catch (InvalidOperationException)
            {

                throw new CustomGraphQLExecutionError((int)GraphqlErrorCode.DeleteDefaultDocumentTheme, "Default document theme can not be deleted.",
                    new Dictionary<string, object>()
                    {
                        {
                            "documentTitle", title
                        }
                    });
            }
            catch (Exception e)
            {
                throw new CustomGraphQLExecutionError((int)GraphqlErrorCode.GeneralInternalError, "Unknown error", new Dictionary<string, object>
                {
                    {"documentTitle",title },
                    {"internalErrorMessage",e.Message }
                });
            }
        }

        /// <summary>
        /// Lists the documents whose DocumentReference points at the given document, running as
        /// LocalAdmin so they are found whatever the caller may read. The join yields one row per
        /// reference, so a master referencing the detail twice appears twice; grouping by Id after
        /// ToList keeps the first row of each, so rows A, A, B become A, B.
        /// </summary>
        private static List<RelatedDocInfo> GetMasterDocInfos(IStorageSession session, string detailDocumentId)
        {
            using (IStorageSession adminSession = session.Impersonate(Users.LocalAdmin))
            {
                var query = (from dr in adminSession.Query<DocumentReference>().Where(r => r.Value.RefId == detailDocumentId)
                             join masterDoc in adminSession.Query<Document>()
                             on dr.Value.DocumentId equals masterDoc.Id
                             select new { masterDoc.Id, masterDoc.Value.Title, masterDoc.Value.DocumentType }).ToList().Select(d => new { d.Id, d.Title, d.DocumentType }).GroupBy(d => d.Id).Select(g => g.First());

                List<RelatedDocInfo> result = query.ToList().Select(a => new RelatedDocInfo() { Title = a.Title, Id = a.Id, Type = a.DocumentType }).ToList();

                return result;
            }
        }

        /// <summary>
        /// Marks the documents' resource references as deleted. Only rows with Deleted explicitly
        /// false are picked, so rows with Deleted null stay as they are; updates are queued and
        /// applied by the caller.
        /// </summary>
        public static void DeleteResourceReferences(IStorageSession session, List<string> documentIds)
        {
            var resourceReferences = session.Query<Services.ResourceReference>()
                .Where(dr => dr.Value.Deleted != null && dr.Value.Deleted == false && documentIds.Contains(dr.Value.DocumentId))
                .ToList();
            resourceReferences.ForEach(r => r.Value.Deleted = true);
            foreach (var resourceReference in resourceReferences)
            {
                session.Update(resourceReference);
            }
        }
        /// <summary>
        /// For each reference to one of the documents, joins on referenced id and version to find
        /// the matching revision of the referenced document, stamps it removed with the caller's
        /// key, stores it on the reference through SetRemovedRefDocument and queues the reference
        /// update. A reference whose RefVersion has no matching revision is left untouched.
        /// </summary>
        private static void DeleteDocumentsRevision(IStorageSession session, List<string> documentIds)
        {
            var refDocQuery = session.Query<Storage.DocumentReference>().Where(p => documentIds.Contains(p.Value.RefId));
            var refDocsVersionQuery = session.QueryRevision<Storage.Document>();
            var query = refDocQuery.Join(refDocsVersionQuery,
                dr => new { Id = dr.Value.RefId, Version = dr.Value.RefVersion },
                ds => new { Id = ds.RefId, ds.Version },
                (dr, ds) => new { dr, ds }).ToList();
            // One local timestamp is taken for the whole call, so every revision removed together
            // gets the same Removed value.
            DateTime dt = DateTime.Now;
            foreach (var documentreferenceRevision in query)
            {
                var refDocVersion = (Remove<Document>)documentreferenceRevision.ds; // (build mend: the conversion is 106's implicit operator, which "as" cannot use)
                refDocVersion.Removed = dt;
                refDocVersion.RemovedBy = session.CurrentUser.Key;
                documentreferenceRevision.dr.Value.SetRemovedRefDocument(refDocVersion);

                session.Update(documentreferenceRevision.dr);
            }
        }
        /// <summary>
        /// Reverse of DeleteDocumentsRevision: the same id-and-version join selects the references,
        /// and RestoreRemovedRefDocument is called on each before its update is queued.
        /// </summary>
        private static void RestoreDocumentsRevision(IStorageSession session, List<string> documentIds)
        {
            var refDocQuery = session.Query<Storage.DocumentReference>().Where(p => documentIds.Contains(p.Value.RefId));
            var refDocsVersionQuery = session.QueryRevision<Storage.Document>();
            var result = refDocQuery.Join(refDocsVersionQuery,
                dr => new { Id = dr.Value.RefId, Version = dr.Value.RefVersion },
                ds => new { Id = ds.RefId, ds.Version },
                (dr, ds) => dr).ToList();
            foreach (var documentreferenceRevision in result)
            {
                documentreferenceRevision.Value.RestoreRemovedRefDocument();

                session.Update(documentreferenceRevision);
            }
        }

        /// <summary>
        /// Restores one document only if it is found among soft-deleted documents; a missing id
        /// returns false without an error. Reference revisions and scheduled tasks are restored
        /// before the document itself, DeleterName is reset to an empty string, and an audit entry
        /// and log line are written; nothing is applied here.
        /// </summary>
        private static bool RestoreDeletedDocument(IResolveFieldContext<object> context, IStorageSession session,
           string documentId)
        {
            Envelope<Document> doc = session.QuerySoftDeleted<Document>()
                .Where(d => d.Id == documentId).FirstOrDefault();
            if (doc == null) return false;

            var queryContext = (context.GetQueryContext() as QueryContext);

            RestoreDocumentsRevision(session, new List<string>() { documentId });
            //Restore job 
            RestoreDocumentTasks(queryContext.Services, session, documentId);

            var restoreDocument = session.RestoreSoftDeleted<Document>(documentId);
            if (restoreDocument != null)
            {
                restoreDocument.Value.DeleterName = "";
                session.Update(restoreDocument);

                AuditLogImpl.AddDocumentAuditLog(session, queryContext.Services, "Restore Soft Deleted", documentId, doc.Value.Title, doc.Value.DocumentType, doc.Version.ToString(), "Restore soft deleted document successfully", false);

                queryContext.Logger.LogInformation("Restore soft deleted document {@Document} successfully", doc);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Decides for each stored task whether it can still run. A one-off trigger at or before
        /// now, or a pattern trigger with no next run time, gets the task deleted from storage and
        /// removed from the executor. Tasks flagged by DisableTask as active before the soft delete
        /// are reactivated, the flag cleared and their Quartz job resumed if one exists; unflagged
        /// tasks stay inactive.
        /// </summary>
        private static void RestoreDocumentTasks(IServiceProvider serviceProvider, IStorageSession session, string documentId)
        {
            var quartzScheduler = serviceProvider.GetRequiredService<IQuartzScheduler>();

            var taskExecutionService = serviceProvider.GetService<TaskExecutionService>();
            var needRestoreTasks = session.Query<ScheduledTaskEntity>().Where(s => s.Value.DocumentId == documentId).ToList();

            foreach (var task in needRestoreTasks)
            {
                var scheduledTaskInfo = task.Value.GetData();
                var needDelete = false;
                if (scheduledTaskInfo.Trigger.Once != null)
                {
                    // Once is compared with DateTime.UtcNow; a Once time one minute before now
                    // gives a negative result, so needDelete becomes true and the task is removed.
                    needDelete = DateTime.Compare(scheduledTaskInfo.Trigger.Once.Value, DateTime.UtcNow) <= 0;
                }
                else if (scheduledTaskInfo?.Trigger?.Pattern?.Patterns?.FirstOrDefault() != null)
                {
                    // The next run time comes from the first pattern, its start date and its time
                    // zone, falling back to the local time zone id when none is stored; a result
                    // with no value means the schedule has no further runs, so the task is
                    // deleted.
                    needDelete = !taskExecutionService.GetNextRunTime(task.Id, scheduledTaskInfo?.Trigger?.Pattern?.Patterns?.FirstOrDefault(), scheduledTaskInfo?.Trigger?.Pattern?.StartDate, string.IsNullOrEmpty(scheduledTaskInfo?.Trigger?.Pattern?.TimeZoneId) ? TimeZoneInfo.Local.Id : scheduledTaskInfo?.Trigger?.Pattern?.TimeZoneId).Result.HasValue;
                }

                if (needDelete)
                {
                    session.Delete<ScheduledTaskEntity>(task.Id);
                    taskExecutionService.RemoveTask(task.Id).Wait();
                    continue;
                }
                if (scheduledTaskInfo.Task.StatusBeforeSoftDeleted != null && scheduledTaskInfo.Task.StatusBeforeSoftDeleted == true)
                {
                    scheduledTaskInfo.IsActive = true;
                    scheduledTaskInfo.Task.StatusBeforeSoftDeleted = null;
                    task.Value.SetData(scheduledTaskInfo);
                    session.Update(task);

                    var quartzTasks = quartzScheduler.GetQuartzTaskListAsync(documentId).Result;
                    if (quartzTasks != null && quartzTasks.Any(t => t.TaskId == task.Id))
                    {
                        // PauseTaskAsync is called with false here, where DisableTask passes true,
                        // and only when Quartz still lists a job for this task id.
                        quartzScheduler.PauseTaskAsync(task.Id, false).Wait();
                    }
                }
            }
        }
    }
}
