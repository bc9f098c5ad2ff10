/*
 * Manages document drafts kept in storage beside published documents: creating, versioning,
 * deleting, publishing and querying them. Each draft is stored as a DocumentDraft entity with an
 * uploaded attachment, a set of DocumentDraftReference rows tagged with the draft's id and
 * version, and a DocumentToDraftRef row linking it to its document (or to null for a draft of a
 * new document). Most methods work on the injected scoped session unless a caller passes its own,
 * and commit only when they used the default one. Draft ids reach callers with a prefix added by
 * DocumentDraft.AddPrefix and are stripped again with ParseId on the way in. Mutating operations
 * first require the EnableDocumentDraft configuration flag and write an audit log entry.
 */
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services
{
    public class DocumentDraftService : IDocumentDraftService
    {
        /// <summary>
        /// Default storage session, used whenever a method is not handed a session explicitly.
        /// </summary>
        private readonly IStorageSession _session;
        private readonly IStorageSessionFactory _sessionFactory;
        private readonly IServiceProvider _serviceProvider;
        private readonly IConfiguration _config;

        /// <summary>
        /// Dependencies are resolved from the container; the service provider is kept so that
        /// plugins, publish-request services and audit logging can be resolved per call.
        /// </summary>
        public DocumentDraftService([FromServices] IStorageSession session, [FromServices] IStorageSessionFactory sessionFactory, [FromServices] IServiceProvider serviceProvider, [FromServices] IConfiguration config)
        {
            _session = session;
            _sessionFactory = sessionFactory;

            _serviceProvider = serviceProvider;
            _config = config;
        }

        /// <summary>
        /// Wraps the byte array in a MemoryStream that is disposed once the stream overload
        /// returns; a null array makes the MemoryStream constructor throw before anything is
        /// stored.
        /// </summary>
        public string Add(string documentId, Document docModel, IEnumerable<DocumentReference> references, byte[] attachment, string comment, IStorageSession session = null)
        {
            _checkIsEnableDocumentDraft();
            using (var inputStream = new MemoryStream(attachment))
            {
                return Add(documentId, docModel, references, inputStream, comment, session);
            }
        }

        /// <summary>
        /// Returns the prefixed draft id. When the document already has a draft, that draft gets a
        /// new version instead of a second draft being created.
        /// </summary>
        public string Add(string documentId, Document docModel, IEnumerable<DocumentReference> references, Stream attachment, string comment, IStorageSession session = null)
        {
            _checkIsEnableDocumentDraft();
            // A caller-supplied session also decides who commits: see the ApplyChanges call below.
            var sessionObj = session ?? _session;

            // A JSON round trip copies every property of the Document whose name also exists on
            // DocumentDraft, giving a new draft model detached from docModel.
            var documentDraft = JsonConvert.DeserializeObject<DocumentDraft>(JsonConvert.SerializeObject(docModel));

            if (!string.IsNullOrEmpty(documentId))
            {
                var ddtrEnv = sessionObj.Query<DocumentToDraftRef>().FirstOrDefault(m => m.Value.DocumentId == documentId);
                if (ddtrEnv != null)
                {
                    // Only the attachment, references and comment change here; the null callback
                    // leaves the existing draft's fields as they are. The original session
                    // argument is passed so Update commits by itself when it is null.
                    Update(ddtrEnv.Value.DraftId, null, references, attachment, comment, session);

                    return DocumentDraft.AddPrefix(ddtrEnv.Value.DraftId);
                }
            }

            // The attachment is uploaded first because the draft entity is created pointing at the
            // returned attachment id.
            var attachmentId = sessionObj.UploadAttachment<DocumentDraft>(attachment);
            var docDraft = sessionObj.Add(documentDraft, attachmentId, comment);
            foreach (var refType in references)
            {
                // References are tagged with the draft's id and version so later reads and
                // publishing can select the set belonging to one version.
                var docRef = new DocumentDraftReference
                {
                    DocumentId = docDraft.Id,
                    DocumentVersion = docDraft.Version,
                    RefId = refType.RefId,
                    RefVersion = refType.RefVersion,
                    ResourceName = refType.ResourceName,
                    ResourceType = refType.ResourceType
                };
                sessionObj.Add(docRef);
            }

            // An empty id is stored as null, so a draft of a not-yet-existing document carries a
            // null DocumentId and the Any check below compares against null as well.
            if (string.IsNullOrEmpty(documentId))
                documentId = null;

            if (!sessionObj.Query<DocumentToDraftRef>().Any(m => m.Value.DraftId == docDraft.Id && m.Value.DocumentId == documentId))
            {
                // A draft of a new document records revision 0; otherwise the current version of
                // the document it was made from is remembered.
                var documentRevision = 0;
                if (!string.IsNullOrEmpty(documentId))
                    documentRevision = sessionObj.Get<Document>(documentId).Version;

                sessionObj.Add(new DocumentToDraftRef() { DraftId = docDraft.Id, DocumentId = documentId, DocumentRevision = documentRevision });
            }

            //Permission
            if (!string.IsNullOrEmpty(documentId))
            {
                // A draft of an existing document inherits every principal's permissions from that
                // document's access list.
                var acl = sessionObj.GetAclEntries<Document>(documentId);
                if (acl != null && acl.Count > 0)
                {
                    foreach (var principal in acl.Keys)
                    {
                        sessionObj.ChangePermission<DocumentDraft>(docDraft.Id, principal, acl[principal]);
                    }
                }
            }
            else
            {
                // A draft with no document gets full Read, Update, Delete, Execute and Create
                // rights for each org admin role on the current user's organisation path.
                sessionObj.CurrentUser.GetOrgAdminRolesInTheOrgPath().ForEach(orgAdminRole =>
                {
                    sessionObj.ChangePermission<DocumentDraft>(docDraft, orgAdminRole, Operations.Read | Operations.Update | Operations.Delete | Operations.Execute | Operations.Create);
                });
            }


            // Commits only on the service's own session; with a caller session the changes stay
            // pending for the caller to apply.
            if (session == null)
                sessionObj.ApplyChanges(); // commit


            AuditLogService.AuditLogImpl.AddDocumentAuditLog(sessionObj, _serviceProvider, "Create Draft", docDraft.Id, docDraft.Value.Title, docDraft.Value.DocumentType, docDraft.Version.ToString(), 
                "Create document draft successfully", false);

            return DocumentDraft.AddPrefix(docDraft.Id);
        }

        /// <summary>
        /// Title comparison is case-insensitive through ToLower and scoped to one document type,
        /// covering both published documents and drafts.
        /// </summary>
        public bool CheckTitleExists(string docType, string title, string draftId = "")
        {
            bool isExit = false;
            if (string.IsNullOrEmpty(draftId))
            {
                // Without a draft id, any document or draft of the type with the same title counts
                // as a clash.
                isExit = _session.Query<Document>().Where(d => d.Value.DocumentType == docType && d.Value.Title.ToLower() == title.ToLower()).Any() ||
                _session.Query<DocumentDraft>().Where(d => d.Value.DocumentType == docType && d.Value.Title.ToLower() == title.ToLower()).Any();
            }
            else
            {
                // With a draft id, the draft itself and the document it is linked to are excluded,
                // so keeping a draft's own title is not a clash. For example, draft D1 linked to
                // document A titled "Sales": checking "sales" for D1 skips A and D1 and only
                // reports other entries.
                draftId = DocumentDraft.ParseId(draftId);

                var drfc = _session.ReadCacheOrFetch<DocumentToDraftRef>("DraftId", draftId);
                var docId = drfc == null ? "" : drfc.Value.DocumentId;
                isExit = _session.Query<Document>().Where(d => d.Id != docId && d.Value.DocumentType == docType && d.Value.Title.ToLower() == title.ToLower()).Any() ||
                        _session.Query<DocumentDraft>().Where(d => d.Id != draftId && d.Value.DocumentType == docType && d.Value.Title.ToLower() == title.ToLower()).Any();
            }
            return isExit;
        }
        /// <summary>
        /// Returns the deleted draft, its references and its link so the caller can inspect what
        /// was removed; the draft and link are null when missing and the list may be empty.
        /// </summary>
        public (Envelope<DocumentDraft>, List<Envelope<DocumentDraftReference>>, Envelope<DocumentToDraftRef>) Delete(string draftId)
        {
            _checkIsEnableDocumentDraft();

            draftId = DocumentDraft.ParseId(draftId);

            // References, pending publish requests, the link and the draft are all read before the
            // first delete, so every lookup sees the data as it was.
            var drefs = _session.Query<DocumentDraftReference>().Where(m => m.Value.DocumentId == draftId).ToList();

            var prIds = _session.Query<PublishRequest>().Where(pr => pr.Value.DraftId == draftId
            && pr.Value.Status == PublishRequestStatus.Todo).Select(m=>m.Id).ToList();

            var dtdTR = _session.ReadCacheOrFetch<DocumentToDraftRef>("DraftId", draftId);
            var dft = _session.Fetch<DocumentDraft>(draftId);

            foreach (var drf in drefs)
            {
                _session.Delete(drf);
            }

            foreach (var prId in prIds)
            {
                _session.Delete<PublishRequest>(prId);
            }

            if (dtdTR != null)
                _session.Delete(dtdTR);
            if (dft != null)
                _session.Delete<DocumentDraft>(draftId);

            // The audit entry is written only when a draft actually existed.
            if (dft != null)
                AuditLogService.AuditLogImpl.AddDocumentAuditLog(_session, _serviceProvider, "Delete Draft", dft.Id, dft.Value.Title,
                        dft.Value.DocumentType, dft.Version.ToString(), "Delete document draft successfully", false);
            return (dft, drefs, dtdTR);
        }

        /// <summary>
        /// Checks the feature flag and then delegates to the static overload with the default
        /// session.
        /// </summary>
        public (Envelope<DocumentDraft>, List<Envelope<DocumentDraftReference>>, Envelope<DocumentToDraftRef>) DeleteByDocumentId(string documentId)
        {
            _checkIsEnableDocumentDraft();
            return DeleteByDocumentId(documentId, _session);
        }

        /// <summary>
        /// Returns the draft model, its link, its references and its attachment id, or four nulls
        /// when the document has no draft.
        /// </summary>
        public (Document, DocumentToDraftRef, IEnumerable<DocumentReference>, string) GetDraftInfoByDocumentId(string documentId)
        {
            var drfc = _session.ReadCacheOrFetch<DocumentToDraftRef>("DocumentId", documentId);
            if (drfc == null)
                return (null, null, null, null);

            // References are matched on draft id alone, so rows from every version of the draft
            // are included, unlike PublishDraft which also matches the version.
            var drefs = _session.Query<DocumentDraftReference>().Where(m => m.Value.DocumentId == drfc.Value.DraftId).ToList();
            var dft = _session.Get<DocumentDraft>(drfc.Value.DraftId);
            var refs = drefs.Select(m => new DocumentReference()
            {
                RefId = m.Value.RefId,
                RefVersion = m.Value.RefVersion,
                ResourceName = m.Value.ResourceName,
                ResourceType = m.Value.ResourceType
            });
            return (dft.Value, drfc.Value, refs, dft.AttachmentId);
        }

        /// <summary>
        /// Same result shape as GetDraftInfoByDocumentId, but starts from a prefixed or raw draft
        /// id; a draft without a link row yields four nulls.
        /// </summary>
        public (Document, DocumentToDraftRef, IEnumerable<DocumentReference>, string) GetDraftInfoById(string draftId)
        {
            draftId = DocumentDraft.ParseId(draftId);

            var drfc = _session.ReadCacheOrFetch<DocumentToDraftRef>("DraftId", draftId);
            if (drfc == null)
                return (null, null, null, null);

            var drefs = _session.Query<DocumentDraftReference>().Where(m => m.Value.DocumentId == drfc.Value.DraftId).ToList();
            var dft = _session.Get<DocumentDraft>(drfc.Value.DraftId);
            var refs = drefs.Select(m => new DocumentReference()
            {
                RefId = m.Value.RefId,
                RefVersion = m.Value.RefVersion,
                ResourceName = m.Value.ResourceName,
                ResourceType = m.Value.ResourceType
            });
            return (dft.Value, drfc.Value, refs, dft.AttachmentId);
        }

        public Envelope<DocumentDraft> GetDraftEntityById(string draftId)
        {
            draftId = DocumentDraft.ParseId(draftId);

            // Fetch is used so an unknown id results in null, as in Delete where the result is
            // null-checked.
            var dft = _session.Fetch<DocumentDraft>(draftId);

            return dft;
        }

        /// <summary>
        /// Follows the document-to-draft link; returns null when the document has no draft.
        /// </summary>
        public Envelope<DocumentDraft> GetDraftEntityByDocumentId(string documentId)
        {
            var drfc = _session.ReadCacheOrFetch<DocumentToDraftRef>("DocumentId", documentId);
            if (drfc == null)
                return null;

            var dft = _session.Fetch<DocumentDraft>(drfc.Value.DraftId);

            return dft;
        }

        /// <summary>
        /// Publishing is delegated to the licensed plugin that handles the draft's document type;
        /// afterwards the draft, its current-version references and its link are removed. Failures
        /// surface as OperationCanceledException.
        /// </summary>
        public (bool, string) PublishDraft(IStorageSession adminSession, string draftId)
        {
            _checkIsEnableDocumentDraft();

            draftId = DocumentDraft.ParseId(draftId);

            var ddtrEnv = adminSession.Query<DocumentToDraftRef>().FirstOrDefault(m => m.Value.DraftId == draftId);
            // A draft tied to a document can be published only while that document still exists;
            // drafts of new documents skip this check.
            if (ddtrEnv != null && !string.IsNullOrEmpty(ddtrEnv.Value.DocumentId))
            {
                if (adminSession.Fetch<Document>(ddtrEnv.Value.DocumentId) == null)
                {
                    throw new OperationCanceledException($"PublishDraftError: Document '{ddtrEnv.Value.DocumentId}' can not be found.");
                }
            }

            var draftEnv = adminSession.Get<DocumentDraft>(draftId);
            // The draft is read again at its current version so the plugin receives that exact
            // revision.
            var draftRev = adminSession.Get<DocumentDraft>(draftId, draftEnv.Version);
            // Only references recorded for the current version are sent to the plugin and deleted
            // afterwards.
            var drfs = adminSession.Query<DocumentDraftReference>().Where(m => m.Value.DocumentId == draftEnv.Id
                                        && m.Value.DocumentVersion == draftEnv.Version).ToList();

            var refs = drfs.Select(m => new DocumentReference()
            {
                RefId = m.Value.RefId,
                RefVersion = m.Value.RefVersion,
                ResourceName = m.Value.ResourceName,
                ResourceType = m.Value.ResourceType
            }).ToList();

            var plugins = _serviceProvider.GetRequiredService<ILicensedPlugins>();
            // The first licensed plugin declaring the draft's document type among its
            // DocumentTypes keys is used.
            var plugin = plugins.FirstOrDefault(m => m.DocumentTypes.Any(t => t.Key == draftEnv.Value.DocumentType ));
            if (plugin == null)
                throw new OperationCanceledException($"PublishDraftError");

            var pubResult = plugin.PublishDocumentDraft(adminSession, draftRev, draftEnv.AttachmentId, refs, ddtrEnv.Value.DocumentId);
            if (!pubResult.Item1)
                throw new OperationCanceledException($"PublishDraftError");

            // Clean-up runs only after the plugin reports success, so a failed publish leaves the
            // draft intact.
            drfs.ForEach(m => { adminSession.Delete(m); });
            adminSession.Delete(ddtrEnv);
            adminSession.Delete(draftEnv);

            AuditLogService.AuditLogImpl.AddDocumentAuditLog(adminSession, _serviceProvider, "Publish Draft", draftEnv.Id, draftEnv.Value.Title,
                        draftEnv.Value.DocumentType, draftEnv.Version.ToString(), "Publish document draft successfully", false);
            return pubResult;
        }

        public void Update(string draftId, Action<Document> actionUpdateDraftModel, IEnumerable<DocumentReference> references, byte[] attachment, string comment, IStorageSession session = null)
        {
            _checkIsEnableDocumentDraft();
            using (var inputStream = new MemoryStream(attachment))
            {
                Update(draftId, actionUpdateDraftModel, references, inputStream, comment, session);
            }
        }

        /// <summary>
        /// Writes a new version of an existing draft: optional model changes, a new attachment, and
        /// references tagged with the new version.
        /// </summary>
        public void Update(string draftId, Action<Document> actionUpdateDraftModel, IEnumerable<DocumentReference> references, Stream attachment, string comment, IStorageSession session = null)
        {
            _checkIsEnableDocumentDraft();

            draftId = DocumentDraft.ParseId(draftId);

            var sessionObj = session ?? _session;

            var publishManager = _serviceProvider.GetRequiredService<IPublishRequestService>();
            // A draft awaiting approval cannot be changed; the exception carries error code 20402
            // in its Data.
            if (publishManager.CheckIsApproval(draftId))
            {
                throw SetErrorInfo<OperationCanceledException>(20402, "The document is pending approval.", "ErrorCode", "ErrorMessage");
            }

            var draftEnv = sessionObj.Query<DocumentDraft>().FirstOrDefault(m => m.Id == draftId);
            // The callback edits the draft model in place before the new version is written, so
            // its changes become part of that version.
            if (actionUpdateDraftModel != null)
                actionUpdateDraftModel(draftEnv.Value);

            var attachmentId = sessionObj.UploadAttachment<DocumentDraft>(attachment);
            // The new attachment id is stored with the updated entity; references from earlier
            // versions are not removed here.
            var draftEnvNew = sessionObj.Update(draftEnv, attachmentId, comment, true);

            foreach (var refType in references)
            {
                // References point at draftEnvNew, so they belong to the version produced by this
                // update.
                var docRef = new DocumentDraftReference
                {
                    DocumentId = draftEnvNew.Id,
                    DocumentVersion = draftEnvNew.Version,
                    RefId = refType.RefId,
                    RefVersion = refType.RefVersion,
                    ResourceName = refType.ResourceName,
                    ResourceType = refType.ResourceType
                };
                sessionObj.Add(docRef);
            }

            AuditLogService.AuditLogImpl.AddDocumentAuditLog(sessionObj, _serviceProvider, "Update Draft", draftEnv.Id, draftEnv.Value.Title,
                        draftEnv.Value.DocumentType, draftEnv.Version.ToString(), "Update document draft successfully", false);

            // As in Add, only the service's own session is committed here.
            if (session == null)
                sessionObj.ApplyChanges(); // commit
        }

        /// <summary>
        /// Accepts either a draft id or a document id; IsDraft tells which and rewrites the
        /// variable through its out parameter.
        /// </summary>
        public bool IsApproval(string draftOrDocumentId)
        {
            var publishManager = _serviceProvider.GetRequiredService<IPublishRequestService>();
            if (!DocumentDraft.IsDraft(draftOrDocumentId, out draftOrDocumentId))
            {
                // A document id is mapped to its draft's id; a document without a draft is never
                // pending approval.
                var docd = GetDraftEntityByDocumentId(draftOrDocumentId);
                if (docd == null)
                    return false;
                draftOrDocumentId = docd.Id;
            }

            return publishManager.CheckIsApproval(draftOrDocumentId);
        }

        /// <summary>
        /// Copies the whole stored attachment into memory and returns it as a byte array.
        /// </summary>
        public async Task<byte[]> GetAttachmentContentAsync(IStorageSession storageSession, string attachmentId)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var contentStream = storageSession.GetAttachmentContentById<DocumentDraft>(attachmentId))
                {
                    await contentStream.CopyToAsync(memoryStream);

                    return memoryStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Buffers the given stream into a byte array and disposes that stream afterwards, so the
        /// caller must not use it again.
        /// </summary>
        public async Task<byte[]> GetAttachmentContentAsync(IStorageSession storageSession, Stream attachmentContent)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var contentStream = attachmentContent)
                {
                    await contentStream.CopyToAsync(memoryStream);

                    return memoryStream.ToArray();
                }
            }
        }

        private void _checkIsEnableDocumentDraft()
        {
            // Defaults to false, so the feature stays off unless the configuration sets the key to
            // true.
            bool isEnable = _config.GetValue<bool>("portal:portal:EnableDocumentDraft", false);
            if (!isEnable)
            {
                // The code 20403 and message are stored in Data, where GetErrorInfo can read them
                // back.
                throw SetErrorInfo<OperationCanceledException>(20403,
                                        "the document draft feature has been disabled", "ErrorCode", "ErrorMessage");
            }
        }

        /// <summary>
        /// Static so it can run on any session, for example inside another service's transaction;
        /// unlike the instance overload it does not check the feature flag, and it leaves
        /// committing to the caller.
        /// </summary>
        public static (Envelope<DocumentDraft>, List<Envelope<DocumentDraftReference>>, Envelope<DocumentToDraftRef>) DeleteByDocumentId(string documentId, IStorageSession session)
        {
            var drfc = session.ReadCacheOrFetch<DocumentToDraftRef>("DocumentId", documentId);
            if (drfc == null)
                return (null, null, null);

            // Mirrors Delete, but locates the draft through the document's link; a document
            // without a draft returns three nulls and deletes nothing.
            var drefs = session.Query<DocumentDraftReference>().Where(m => m.Value.DocumentId == drfc.Value.DraftId).ToList();

            var prIds = session.Query<PublishRequest>().Where(pr => pr.Value.DraftId == drfc.Value.DraftId
            && pr.Value.Status == PublishRequestStatus.Todo).Select(m => m.Id).ToList();

            var dft = session.Fetch<DocumentDraft>(drfc.Value.DraftId);

            foreach (var drf in drefs)
            {
                session.Delete(drf);
            }
            foreach (var prId in prIds)
            {
                session.Delete<PublishRequest>(prId);
            }
            if (drfc != null)
                session.Delete(drfc);
            if (dft != null)
                session.Delete<DocumentDraft>(drfc.Value.DraftId);

            return (dft, drefs, drfc);
        }

        /// <summary>
        /// True only when the exception carries an error code under the given key in its Data.
        /// </summary>
        public static bool CheckErrorCode(Exception ex, string errorCodeKey = "ErrorCode")
        {
            return ex != null && ex.Data != null && ex.Data.Contains(errorCodeKey);
        }

        /// <summary>
        /// Creates T through its parameterless constructor and stores the code and message in Data;
        /// Data.Add throws if both keys are the same.
        /// </summary>
        public static T SetErrorInfo<T>(int errorCode, string errorMessage, string errorCodeKey = "ErrorCode", string errorMessageKey = "ErrorMessage") where T : Exception, new()
        {
            var ex = new T();
            ex.Data.Add(errorCodeKey, errorCode);
            ex.Data.Add(errorMessageKey, errorMessage);

            return ex;
        }

        /// <summary>
        /// Reverses SetErrorInfo: an exception built with 20402 and "The document is pending
        /// approval." returns exactly that pair.
        /// </summary>
        public static (int, string) GetErrorInfo(Exception ex, string errorCodeKey = "ErrorCode", string errorMessageKey = "ErrorMessage")
        {
            // An exception without a stored code yields (-1, "").
            if (ex == null || ex.Data == null || !ex.Data.Contains(errorCodeKey))
                return (-1, "");

            // Falls back to the exception's own Message when no message was stored.
            var errMessage = ex.Data.Contains(errorMessageKey) ? ex.Data[errorMessageKey].ToString() : ex.Message;
            var errCode = ex.Data[errorCodeKey].ToString();

            // A stored code that does not parse as an int is reported as -1.
            return (int.TryParse(errCode, out var code) ? code : -1, errMessage);
        }
    }
}
