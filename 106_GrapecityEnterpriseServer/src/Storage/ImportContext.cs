using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GrapeCity.Enterprise.Storage.Facade;

namespace Grapecity.Enterprise.Server.Storage
{
    /// <summary>
    /// One document being imported, as handed to the plug-in that owns its document type.
    /// </summary>
    public class ImportContext
    {
        public IStorageSession ImportSession { get; set; }
        public IServiceProvider ServiceProvider { get; set; }
        public ExportDocument ExportDocumemnt { get; set; }
        public Stream DocumentStream { get; set; }
        /// <summary>
        /// The imported documents this one refers to.
        /// </summary>
        public Envelope<Document>[] RefDocuments { get; set; }
        public CancellationToken CancelToken { get; set; }
        public bool SelfReferenced { get; set; }
        public string[] ReverseReferences { get; set; }
        public Dictionary<string, ImportMigrationInfo> MapSourceIdToTargetInfo { get; set; }
        public ExistenceValidationResult ExistenceValidationResult { get; set; }
        /// <summary>
        /// The stored document, set once it is added or updated.
        /// </summary>
        public Envelope<Document> DocumentEnvelop { get; set; }
        public Dictionary<string, object> ExtraData { get; set; }
    }
}
