using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace Belrovan.Server.Controllers
{
    public static class DocumentHelper
    {
        /// <summary>
        /// The document a job runs on: for a temporary id ("temp-…") the file in the local store,
        /// for a draft id the draft, else the stored document at the given revision. A missing one
        /// throws with a message ending in "not found".
        /// </summary>
        public static Document GetAvailableDocumentById(IStorageSession storageSession, ILocalStoreService storeService, string id)
        {
            if (Utils.TryParseTemporaryId(id, out var temporaryId))
            {
                var description = storeService.GetFileDescription(temporaryId)
                    ?? throw new System.Collections.Generic.KeyNotFoundException($"Document {id} not found");
                return new Document
                {
                    Title = System.IO.Path.GetFileNameWithoutExtension(description.Filename),
                    FileExt = System.IO.Path.GetExtension(description.Filename),
                    ContentType = description.ContentType,
                };
            }

            if (!StorageDocumentId.TryParse(id, out var documentId))
            {
                throw new System.Collections.Generic.KeyNotFoundException($"Document {id} not found");
            }

            try
            {
                if (DocumentDraft.IsDraft(documentId.DocId, out _))
                {
                    return storageSession.Get<DocumentDraft>(documentId.DocId, documentId.Revision).Value;
                }
                return storageSession.Get<Document>(documentId.DocId, documentId.Revision).Value;
            }
            catch (System.Exception ex) when (ex is EntityNotFoundException || ex is RevisionNotFoundException)
            {
                throw new System.Collections.Generic.KeyNotFoundException($"Document {id} not found");
            }
        }
    }
}
