using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GraphQL.Types;
using Grapecity.Enterprise.Server.Model;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using static Grapecity.Enterprise.Server.Model.DocumentDownload;

namespace Grapecity.Enterprise.Server.Plugins
{
    /// <summary>
    /// Base class of the server plug-ins. A plug-in sets what it declares in its constructor; the
    /// document hooks store, import and export documents in the plain way and are overridden where
    /// a document type needs more. A plug-in may also declare public ConfigureServices(IServiceCollection,
    /// IConfiguration) and Configure(...) methods, which PluginRepository calls.
    /// </summary>
    public abstract class ServerPlugin : IServerPlugin
    {
        protected ServerPlugin(string key, string name)
        {
            Key = key ?? throw new ArgumentNullException(nameof(key));
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public string Key { get; }
        public string Name { get; }
        public string Description { get; protected set; } = string.Empty;
        public string IconCssClass { get; protected set; } = string.Empty;
        public bool Licenseable { get; protected set; }
        public IReadOnlyList<DocumentType> DocumentTypes { get; protected set; } = Array.Empty<DocumentType>();
        public IReadOnlyList<ResourceDescriptor> ResourceCollections { get; protected set; } = Array.Empty<ResourceDescriptor>();
        public IReadOnlyList<EndPoint> EndPoints { get; protected set; } = Array.Empty<EndPoint>();
        public IReadOnlyList<Asset> Assets { get; protected set; } = Array.Empty<Asset>();
        public IReadOnlyList<SettingsGroup> Settings { get; protected set; } = Array.Empty<SettingsGroup>();
        public IReadOnlyList<Type> StorageCollections { get; protected set; } = Array.Empty<Type>();
        public IReadOnlyList<CustomRole> CustomRoles { get; protected set; } = Array.Empty<CustomRole>();

        public virtual int DataModelVersion => 0;
        public virtual IList<ModelMigrator> Migrators => new List<ModelMigrator>();

        /// <summary>
        /// Reads a resource embedded in the plug-in's assembly under the plug-in's namespace.
        /// </summary>
        protected Func<Stream> Embedded(string name)
        {
            var type = GetType();
            return () => type.Assembly.GetManifestResourceStream($"{type.Namespace}.{name}");
        }

        /// <summary>
        /// Like Embedded, with "{theme}" in the name replaced by the requested theme.
        /// </summary>
        protected Func<string, Stream> EmbeddedTheme(string name)
        {
            var type = GetType();
            return theme => type.Assembly.GetManifestResourceStream(
                $"{type.Namespace}.{name.Replace("{theme}", string.IsNullOrEmpty(theme) ? "default" : theme)}");
        }

        public virtual void InitializeDataStore(IStorageSession documentSession)
        {
        }

        public virtual void OnServerStarted(IServiceProvider serviceProvider)
        {
        }

        public virtual IReadOnlyList<IGraphType> GetGraphQlDocumentExtensions(IComplexGraphType documentType)
        {
            return Array.Empty<IGraphType>();
        }

        /// <summary>
        /// A file is valid when one of the plug-in's document types knows its extension; it
        /// refers to nothing.
        /// </summary>
        public virtual Task<ValidationResult> ValidateDocument(ValidationContext context, FileInfo fileInfo)
        {
            var documentType = DocumentTypes.FirstOrDefault(t =>
                t.KnownFileTypes.Any(ext => string.Equals(ext, context.FileExtension, StringComparison.OrdinalIgnoreCase)));
            if (documentType == null)
            {
                return Task.FromResult(ValidationResult.MakeFail(new[] { ValidationErrors.InvalidContent }));
            }
            return Task.FromResult(ValidationResult.MakeValid(Enumerable.Empty<ResourceRef>(), documentType.Key, context.ContentType, null));
        }

        /// <summary>
        /// A document of the same type with the same id, or with the same title ignoring case,
        /// is an existing file; otherwise the file is new.
        /// </summary>
        public virtual ExistenceValidationResult ValidateDocumentExistence(ExistenceValidationContext context, IStorageSession storageSession)
        {
            var documents = storageSession.Query<Document>().Where(d => d.Value.DocumentType == context.DocumentType);
            Envelope<Document> existing;
            if (context.KeyType == ExistenceValidationKeyType.Id)
            {
                existing = documents.FirstOrDefault(d => d.Id == context.Key);
            }
            else
            {
                var title = (context.Key ?? string.Empty).ToUpper();
                existing = documents.FirstOrDefault(d => d.Value.Title.ToUpper() == title);
            }
            return existing == null
                ? new ExistenceValidationResult(ExistenceValidationType.NewFile, null, null)
                : new ExistenceValidationResult(ExistenceValidationType.ExistingFile, existing.Value.IsSystemReserved, existing.Id);
        }

        public virtual Stream UpdateFileContent(IStorageSession session, Stream stream, string fileExtension, object extraData = null)
        {
            return stream;
        }

        public virtual void StoreDocument(IStorageSession session, string documentId, object extendedInfo = null)
        {
        }

        public virtual void OnUploaded(IStorageSession session, IServiceProvider serviceProvider, string documentId, string token)
        {
        }

        public virtual void DeleteDocument(IStorageSession session, string documentId)
        {
            session.HardDelete<Document>(documentId);
        }

        public virtual Task<bool> AutoIncreaseVersion(IStorageSession session, Envelope<Document> document, Dictionary<string, object> extraData = null)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Points the references that the plug-in's documents hold to the given document at its
        /// current version.
        /// </summary>
        public virtual Task<DocumentUpdateResult> UpdateDocumentReferences(IStorageSession session, IServiceProvider serviceProvider,
            Envelope<Document> document, AuditLogParam auditLogParam)
        {
            try
            {
                var typeKeys = DocumentTypes.Select(t => t.Key).ToList();
                var referencing = session.Query<Document>().Where(d => typeKeys.Contains(d.Value.DocumentType)).Select(d => d.Id).ToList();
                var references = session.Query<DocumentReference>()
                    .Where(r => r.Value.RefId == document.Id && referencing.Contains(r.Value.DocumentId)).ToList();
                foreach (var reference in references.Where(r => r.Value.RefVersion != document.Version))
                {
                    reference.Value.RefVersion = document.Version;
                    session.Update(reference);
                }
                session.ApplyChanges();
                return Task.FromResult(new DocumentUpdateResult { Success = true });
            }
            catch (Exception ex)
            {
                return Task.FromResult(new DocumentUpdateResult
                {
                    Success = false,
                    Error = new UpdateError { ErrorText = ex.Message, Context = ex }
                });
            }
        }

        /// <summary>
        /// Makes the draft's content the document's new version, referring to the draft's
        /// references. Nothing is committed; the caller applies the changes.
        /// </summary>
        public virtual (bool, string) PublishDocumentDraft(IStorageSession session, Revision<DocumentDraft> draft, string attachmentId,
            List<DocumentReference> references, string documentId)
        {
            var document = session.Query<Document>().FirstOrDefault(d => d.Id == documentId);
            if (document == null)
            {
                return (false, documentId);
            }
            string newAttachmentId;
            using (var content = session.GetAttachmentContentById<DocumentDraft>(attachmentId))
            {
                newAttachmentId = session.UploadAttachment<Document>(content);
            }
            var updated = session.Update(document, newAttachmentId);
            foreach (var reference in references ?? new List<DocumentReference>())
            {
                reference.DocumentId = updated.Id;
                reference.DocumentVersion = updated.Version;
                session.Add(reference);
            }
            return (true, updated.Id);
        }

        /// <summary>
        /// Stores the imported document as a new document or as a new version of the existing one,
        /// as the existence check decided, with its references to the imported documents.
        /// </summary>
        public virtual async Task<DocumentImportResult> ImportDocument(ImportContext context)
        {
            var operation = context.ExistenceValidationResult?.ImportDocumentOperation ?? DocumentOperation.Add;
            if (operation == DocumentOperation.Ignore)
            {
                return new DocumentImportResult { Success = true, Operation = operation };
            }
            PreImportDocument(context);
            var session = context.ImportSession;
            var source = context.ExportDocumemnt;
            var attachmentId = await session.UploadAttachmentAsync<Document>(context.DocumentStream);
            var existingId = context.ExistenceValidationResult?.ExistingId;
            var existing = existingId == null ? null : session.Query<Document>().FirstOrDefault(d => d.Id == existingId);
            if (existing != null && operation != DocumentOperation.Add)
            {
                existing.Value.Title = source.Title;
                existing.Value.Description = source.Description;
                context.DocumentEnvelop = session.Update(existing, attachmentId);
            }
            else
            {
                operation = DocumentOperation.Add;
                context.DocumentEnvelop = session.Add(new Document
                {
                    Title = source.Title,
                    DocumentType = source.DocumentType,
                    FileExt = source.FileExt,
                    ContentType = source.ContentType,
                    Description = source.Description,
                    IsResource = source.IsResource,
                    IsSystemReserved = source.IsSystemReserved
                }, attachmentId);
            }
            AddDocumentReference(context);
            session.ApplyChanges();
            PostImportDocument(context);
            return new DocumentImportResult { Success = true, Operation = operation, Document = context.DocumentEnvelop };
        }

        protected virtual void PreImportDocument(ImportContext context)
        {
        }

        protected virtual void PostImportDocument(ImportContext context)
        {
        }

        /// <summary>
        /// Adds a reference from the imported document to each of context.RefDocuments that it
        /// does not refer to yet. The import service also calls this by reflection.
        /// </summary>
        private void AddDocumentReference(ImportContext context)
        {
            var document = context.DocumentEnvelop;
            if (document == null || context.RefDocuments == null)
            {
                return;
            }
            var session = context.ImportSession;
            var existing = session.Query<DocumentReference>().Where(r => r.Value.DocumentId == document.Id).Select(r => r.Value.RefId).ToList();
            foreach (var refDocument in context.RefDocuments.Where(r => r != null && !existing.Contains(r.Id)))
            {
                session.Add(new DocumentReference
                {
                    DocumentId = document.Id,
                    DocumentVersion = document.Version,
                    RefId = refDocument.Id,
                    RefVersion = refDocument.Version,
                    ResourceName = refDocument.Value.Title,
                    ResourceType = refDocument.Value.DocumentType
                });
            }
        }

        /// <summary>
        /// Writes the document's content unchanged.
        /// </summary>
        public virtual async Task<DocumentExportResult> ExportDocument(IStorageSession session, IServiceProvider serviceProvider, Stream stream,
            Envelope<Document> document, CancellationToken token = default)
        {
            try
            {
                using (var content = session.GetAttachmentContent(document))
                {
                    await content.CopyToAsync(stream, token);
                }
                return new DocumentExportResult { Success = true };
            }
            catch (Exception ex)
            {
                return new DocumentExportResult { Success = false, Error = new ImportError { ErrorText = ex.Message, Context = ex } };
            }
        }

        /// <summary>
        /// Writes the document's content unchanged.
        /// </summary>
        public virtual async Task<DocumentDownloadResult> DownloadDocument(IStorageSession session, IServiceProvider serviceProvider, Stream writeStream,
            Envelope<Document> document, CancellationToken token = default)
        {
            try
            {
                using (var content = session.GetAttachmentContent(document))
                {
                    await content.CopyToAsync(writeStream, token);
                }
                return new DocumentDownloadResult { Success = true };
            }
            catch (Exception ex)
            {
                return new DocumentDownloadResult { Success = false, DownloadError = new DownloadError { ErrorText = ex.Message, Context = ex } };
            }
        }
    }
}
