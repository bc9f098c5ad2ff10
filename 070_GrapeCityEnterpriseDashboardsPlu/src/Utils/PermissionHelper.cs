/*
 * Checks whether the caller can open a document and turns storage errors into plugin exceptions
 * that carry the document's name and type. The check goes through the caller's execute session.
 * Name and type lookups go through a session impersonating Users.LocalAdmin. If the document
 * itself no longer exists, GetDocumentInfo falls back to the newest document reference that points
 * to its id.
 */
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Dashboards.Plugin.ErrorHandling;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Extension;
using System.Linq;

namespace GrapeCity.Enterprise.Dashboards.Plugin.Utils
{
    public class PermissionHelper
    {
        #region Sessions

        private readonly ILogger<PermissionHelper> _logger;
        /// <summary>
        /// Impersonated copy of the injected storage session, used only by GetDocumentInfo.
        /// </summary>
        private readonly IStorageSession _powerDocumentSession;

        private readonly IExecuteSession _executeSession;

        #endregion Sessions

        public PermissionHelper(IStorageSession documentSession, IExecuteSession executeSession, ILogger<PermissionHelper> logger)
        {
            _executeSession = executeSession;
            _logger = logger;
            _powerDocumentSession = documentSession.Impersonate(Users.LocalAdmin);
        }

        /// <summary>
        /// The type is resolved before the access check; an unknown id gives DocumentType.Unknown
        /// instead of failing here.
        /// </summary>
        public async Task CheckDatasetPermissionAsync(string datasetId)
        {
            DocumentType docType = GetDocumentInfo(datasetId).docType;
            await ExecutePermissionCheckAsync(datasetId, docType);
        }

        /// <summary>
        /// The fetched document is discarded, so the call matters only for the exceptions it
        /// raises. A missing document becomes DocumentNotFoundException and a denial becomes
        /// NotPermittedException. Each carries the name from GetDocumentInfo, which is empty when
        /// nothing is found.
        /// </summary>
        public async Task ExecutePermissionCheckAsync(string docId, DocumentType docType)
        {
            try
            {
                Envelope<Document> doc = await _executeSession.GetAsync<Document>(docId);
            }
            catch (EntityNotFoundException)
            {
                _logger.LogInformation($"{docType} {docId} not found.");
                string name = GetDocumentInfo(docId).docName;
                throw new DocumentNotFoundException(docId, name, docType);
            }
            catch (NoEntityPermissionException)
            {
                _logger.LogInformation($"No access to {docType} {docId} not referenced.");
                string name = GetDocumentInfo(docId).docName;
                throw new NotPermittedException(docId, name, docType);
            }
        }

        public (string docName, DocumentType docType) GetDocumentInfo(string documentId)
        {

            string docName = string.Empty;
            DocumentType docType = DocumentType.Unknown;
            var doc = _powerDocumentSession.Fetch<Document>(documentId);
            if (doc != null)
            {
                docName = doc.Value.Title;
                docType = DocumentTypes.GetDocumentTypeEnum(doc.Value.DocumentType);
            }
            else
            {
                // Among references to this id, the one with the highest RefVersion supplies the
                // removed title and resource type; with no reference, the empty name and Unknown
                // type stay.
                var docRefInfo = _powerDocumentSession.Query<DocumentReference>()
                .Where(docRef => docRef.Value.RefId.Equals(documentId))
                .OrderByDescending(docRef => docRef.Value.RefVersion)
                .Select(docRef => new
                {
                    name = (string)docRef.Value.RemovedRefTitle,
                    type = DocumentTypes.GetDocumentTypeEnum((string)docRef.Value.ResourceType)
                }).FirstOrDefault();
                if (docRefInfo != null)
                {
                    docName = docRefInfo.name;
                    docType = docRefInfo.type;
                }
            }
            return (docName, docType);
        }
    }
}
