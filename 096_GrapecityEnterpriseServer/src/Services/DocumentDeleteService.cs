/*
 * Permanently removes a soft-deleted document using a storage session and services from the
 * injected provider. HardDeleteDocument finds the document among soft-deleted records and hands
 * the removal to MutationsAboutDeleteDocument. For non-resource documents it then updates related
 * records, and in every case it deletes scheduled tasks pointing at the document, removes resource
 * references and writes an audit entry. Any exception yields false, audited only if the document
 * had been loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Server.Controllers.GraphQl;
using Grapecity.Enterprise.Server.Scheduler.Entities;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Services.AuditLogService;


namespace Grapecity.Enterprise.Server.Services
{
    /// <summary>
    /// 删除文档
    /// </summary>
    public class DocumentDeleteService : IDocumentDeleteService
    {

        private readonly IServiceProvider _serviceProvider;
        public DocumentDeleteService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// 彻底删除文档
        /// </summary>
        public bool HardDeleteDocument(string documentId, IStorageSession session, bool forceDelete)
        {
            Envelope<Document> document = null;
            try
            {
                // Only soft-deleted records are searched, so an id with no soft-deleted record
                // counts as already gone and the method reports success.
                document = session.QuerySoftDeleted<Document>().Where(d => d.Id == documentId).FirstOrDefault();
                if (document == null)
                {
                    return true;
                }

                // When this returns false, none of the cleanup below runs and no audit entry is
                // written.
                var mutationDelete = MutationsAboutDeleteDocument.HardDeleteDocument(documentId, session, _serviceProvider, forceDelete, true);
                if (!mutationDelete)
                {
                    return false;
                }

                // 不是自由资源文档时
                if (!document.Value.IsResource)
                {
                    // The impersonated session is disposed at the end of this block and is passed
                    // alongside the caller's session.
                    using var localSession = session.Impersonate(Users.LocalAdmin);
                    var scheduler = (IQuartzScheduler)_serviceProvider.GetService(typeof(IQuartzScheduler));
                    MutationsAboutDeleteDocument.UpdateDocumentRelatedRecords(documentId, session, localSession, scheduler);
                }

                // 删除【documentId】对应的定时规则
                var taskIds = session.Query<ScheduledTaskEntity>().Where(s => s.Value.DocumentId == documentId).Select(s => s.Id).ToList();
                // The ids were materialized with ToList, so the query is not being enumerated
                // while its entities are deleted.
                foreach (var id in taskIds)
                {
                    session.Delete<ScheduledTaskEntity>(id);
                }

                MutationsAboutDeleteDocument.DeleteResourceReferences(session, new List<string> { documentId });

                // 记录删除文档日志
                AuditLogImpl.AddDocumentAuditLog(session, session.Services, "Delete", documentId, document.Value.Title,
                    document.Value.DocumentType, document.Version.ToString(), "Document hard deleted successfully", false);
                return true;
            }
            catch
            {
                // A failure before the lookup finished leaves no title or type to log, so false is
                // returned without an audit entry.
                if (document == null)
                {
                    return false;
                }

                // 记录删除文档日志
                AuditLogImpl.AddDocumentAuditLog(session, session.Services, "Delete", documentId, document.Value.Title,
                    document.Value.DocumentType, document.Version.ToString(), "Failed to hard delete document", false);

                return false;
            }
        }
    }
}
