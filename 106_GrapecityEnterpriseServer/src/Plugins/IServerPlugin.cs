using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GraphQL.Types;
using Grapecity.Enterprise.Server.Model;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using static Grapecity.Enterprise.Server.Model.DocumentDownload;

namespace Grapecity.Enterprise.Server.Plugins
{
    /// <summary>
    /// A server plug-in: what it declares (document types, end points, assets, settings, stored
    /// collections, roles) and the document hooks the server calls for its document types.
    /// </summary>
    public interface IServerPlugin
    {
        string Key { get; }
        string Name { get; }
        string Description { get; }
        string IconCssClass { get; }
        bool Licenseable { get; }
        IReadOnlyList<DocumentType> DocumentTypes { get; }
        IReadOnlyList<ResourceDescriptor> ResourceCollections { get; }
        IReadOnlyList<EndPoint> EndPoints { get; }
        IReadOnlyList<Asset> Assets { get; }
        IReadOnlyList<SettingsGroup> Settings { get; }
        IReadOnlyList<Type> StorageCollections { get; }
        IReadOnlyList<CustomRole> CustomRoles { get; }
        int DataModelVersion { get; }
        IList<ModelMigrator> Migrators { get; }

        void InitializeDataStore(IStorageSession documentSession);
        void OnServerStarted(IServiceProvider serviceProvider);
        IReadOnlyList<IGraphType> GetGraphQlDocumentExtensions(IComplexGraphType documentType);

        Task<ValidationResult> ValidateDocument(ValidationContext context, FileInfo fileInfo);
        ExistenceValidationResult ValidateDocumentExistence(ExistenceValidationContext context, IStorageSession storageSession);
        Stream UpdateFileContent(IStorageSession session, Stream stream, string fileExtension, object extraData = null);
        void StoreDocument(IStorageSession session, string documentId, object extendedInfo = null);
        void OnUploaded(IStorageSession session, IServiceProvider serviceProvider, string documentId, string token);
        void DeleteDocument(IStorageSession session, string documentId);
        Task<bool> AutoIncreaseVersion(IStorageSession session, Envelope<Document> document, Dictionary<string, object> extraData = null);
        Task<DocumentUpdateResult> UpdateDocumentReferences(IStorageSession session, IServiceProvider serviceProvider, Envelope<Document> document, AuditLogParam auditLogParam);
        (bool, string) PublishDocumentDraft(IStorageSession session, Revision<DocumentDraft> draft, string attachmentId, List<DocumentReference> references, string documentId);
        Task<DocumentImportResult> ImportDocument(ImportContext context);
        Task<DocumentExportResult> ExportDocument(IStorageSession session, IServiceProvider serviceProvider, Stream stream, Envelope<Document> document, CancellationToken token = default);
        Task<DocumentDownloadResult> DownloadDocument(IStorageSession session, IServiceProvider serviceProvider, Stream writeStream, Envelope<Document> document, CancellationToken token = default);
    }
}
