/*
 * Resolves resources for a live report from the server, patching fetched RDL and theme documents
 * before handing them on. Each instance records its document's reference list in a shared
 * ReferencesCollector under an id.revision key, and the first one built sets the collector's root
 * key. Fork creates a subreport locator that shares the server, default locator and collector, so
 * the collector gathers the references of every report reached. Names that are not server objects,
 * or that no reference resolves, go to the default locator.
 */
using System;
using Grapecity.Enterprise.ReportingWorker;
using Grapecity.Enterprise.WorkerApp;
using DocumentReference = Grapecity.Enterprise.WorkerApp.DocumentReference;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.ActiveReports;

namespace Grapecity.Enterprise.ReportingWorker
{
    public sealed class BelrovanResourceLocator : BelrovanBaseResourceLocator
    {
        private readonly ReferencesCollector _referencesCollector;
        private readonly DocumentDescription _documentDescription;

        private readonly ResourceLocator _defaultResourceLocator;
        private readonly string _referenceKey;

        public BelrovanResourceLocator(IBackendServer server, ResourceLocator defaultResourceLocator, ReferencesCollector referencesCollector, DocumentDescription documentDescription) : base(server)
        {
            _defaultResourceLocator = defaultResourceLocator ?? throw new ArgumentNullException(nameof(defaultResourceLocator));
            _referencesCollector = referencesCollector ?? throw new ArgumentNullException(nameof(referencesCollector));
            _documentDescription = documentDescription ?? throw new ArgumentNullException(nameof(documentDescription));
            // Key is "id.revision", for example "abc.3"; BelrovanSnapshotResourceLocator builds the
            // same format from a reference.
            _referenceKey = $"{_documentDescription.Id}.{_documentDescription.DocumentRev}";
            // A report reached twice, such as a subreport used in two places, keeps its first
            // recorded list and gets no second entry.
            if (!_referencesCollector.ReferencesMap.ContainsKey(_referenceKey))
            {
                _referencesCollector.ReferencesMap.Add(_referenceKey, _documentDescription.References);
            }

            // Only the first locator finds RootKey empty, so the root stays the top-level report
            // even after forks.
            if (string.IsNullOrEmpty(_referencesCollector.RootKey))
            {
                _referencesCollector.RootKey = _referenceKey;
            }
        }

        public override Resource GetResource(ResourceInfo resourceInfo)
        {
            if (string.IsNullOrEmpty(resourceInfo.Name))
            {
                throw new ArgumentNullException(nameof(resourceInfo.Name));
            }

            bool notAServerObject = Uri.TryCreate(resourceInfo.Name, UriKind.Absolute, out var uri) && uri.Scheme != Schema;
            if (notAServerObject)
            {
                return _defaultResourceLocator.GetResource(resourceInfo);
            }

            DocumentReference documentReference = FindDocumentReference(_documentDescription.References, resourceInfo.Name);
            if (documentReference != null)
            {
                Resource resource = GetResourceAsync(new StorageDocumentId(documentReference.DocumentId, documentReference.DocumentRev), documentReference.ContentUrl).Result;
                // RDL content is patched with its own description fetched from the server; type
                // comparisons ignore case, so 'RDL' matches too.
                if (documentReference.ResourceDocType != null && (documentReference.ResourceDocType.Equals("rdl", StringComparison.InvariantCultureIgnoreCase)))
                {
                    DocumentDescription refdc = _server.GetDocumentDescription(new StorageDocumentId(documentReference.DocumentId, documentReference.DocumentRev)).Result;
                    return new Resource(BelrovanPatcher.Patch(resource.Value, refdc), resource.ParentUri);
                }
                else if (documentReference.ResourceDocType != null && (documentReference.ResourceDocType.Equals("theme", StringComparison.InvariantCultureIgnoreCase)))
                {
                    return new Resource(BelrovanPatcher.PatchTheme(resource.Value), resource.ParentUri);
                }
                return resource;
            }

            // Reached when neither the reference list nor the resolve endpoint knows the name.
            return _defaultResourceLocator.GetResource(resourceInfo);
        }

        public override ResourceLocator Fork(string subreportName)
        {
            DocumentReference documentReference = FindDocumentReference(_documentDescription.References, subreportName);
            if (documentReference != null)
            {
                // The subreport's own description makes the child look up the subreport's
                // references and record them under the subreport's key.
                DocumentDescription reportDescription = _server.GetDocumentDescription(new StorageDocumentId(documentReference.DocumentId, documentReference.DocumentRev)).Result;

                return new BelrovanResourceLocator(_server, _defaultResourceLocator, _referencesCollector, reportDescription);
            }

            throw new ArgumentException(nameof(subreportName));
        }
    }
}
