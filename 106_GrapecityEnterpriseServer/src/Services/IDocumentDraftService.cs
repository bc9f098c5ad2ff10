/*
 * Declares a draft workflow for documents. Drafts are added or updated with references, an
 * attachment and a comment, looked up by draft id or document id, deleted, and published through
 * an admin session. Add and Update each take the attachment either as a byte array or as a stream,
 * and the session is optional.
 */
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services;

public interface IDocumentDraftService
{
    string Add(string documentId, Document docModel, IEnumerable<DocumentReference> references, byte[] attachment,
        string comment, IStorageSession? session = null);

    string Add(string documentId, Document docModel, IEnumerable<DocumentReference> references, Stream? attachment,
        string comment, IStorageSession? session = null);

    /// <summary>
    /// draftId defaults to an empty string, so a caller checking a title outside an existing draft
    /// can leave it out.
    /// </summary>
    bool CheckTitleExists(string docType, string title, string draftId = "");

    (Envelope<DocumentDraft>?, List<Envelope<DocumentDraftReference>>, Envelope<DocumentToDraftRef>?) Delete(string draftId);

    (Envelope<DocumentDraft>?, List<Envelope<DocumentDraftReference>>, Envelope<DocumentToDraftRef>?) DeleteByDocumentId(string documentId);

    /// <summary>
    /// The draft model is changed through a callback on its Document rather than by passing in a
    /// new Document.
    /// </summary>
    void Update(string draftId, Action<Document> actionUpdateDraftModel, IEnumerable<DocumentReference> references,
        Stream? attachment, string comment, IStorageSession? session = null);

    void Update(string draftId, Action<Document> actionUpdateDraftModel, IEnumerable<DocumentReference> references,
        byte[] attachment, string comment, IStorageSession? session = null);

    (bool Result, string Message) PublishDraft(IStorageSession adminSession, string draftId);

    (Document, DocumentToDraftRef?, IEnumerable<DocumentReference>, string) GetDraftInfoByDocumentId(
        string documentId);

    Envelope<DocumentDraft>? GetDraftEntityById(string draftId);

    Envelope<DocumentDraft>? GetDraftEntityByDocumentId(string documentId);

    (Document, DocumentToDraftRef, IEnumerable<DocumentReference>, string) GetDraftInfoById(string draftId);

    Task<byte[]> GetAttachmentContentAsync(IStorageSession storageSession, string attachmentId);

    Task<byte[]> GetAttachmentContentAsync(IStorageSession storageSession, Stream attachmentContent);
    /// <summary>
    /// Takes one id that may name either a draft or a document.
    /// </summary>
    bool IsApproval(string draftOrDocumentId);
}
