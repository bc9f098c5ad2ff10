/*
 * Resolves resources for a report snapshot from reference lists that earlier live resolution
 * stored in a shared ReferencesCollector, instead of fetching document descriptions. The
 * constructor picks one list by its id.revision key, and Fork moves to a subreport by building
 * that subreport's key from its reference. Found documents are read from the server; theme
 * documents are patched, while other types, RDL included, are returned as read.
 */
using System;
using System.Web;
using Grapecity.Enterprise.ReportingWorker;
using Grapecity.Enterprise.WorkerApp;
using DocumentReference = Grapecity.Enterprise.WorkerApp.DocumentReference;
using System.Net.Http;
using GrapeCity.ActiveReports;
using Grapecity.Enterprise.Server.Storage;
using System.Collections.Generic;

namespace Grapecity.Enterprise.ReportingWorker
{
    public sealed class BelrovanSnapshotResourceLocator : BelrovanBaseResourceLocator
    {
        private readonly ResourceLocator _defaultResourceLocator;
        private readonly ReferencesCollector _referencesCollector;
        private readonly string _referenceKey;
        private readonly List<DocumentReference> _documentReferences;

        public BelrovanSnapshotResourceLocator(IBackendServer server, ResourceLocator defaultResourceLocator, ReferencesCollector referencesCollector, string referenceKey) : base(server)
        {
            _defaultResourceLocator = defaultResourceLocator ?? throw new ArgumentNullException(nameof(defaultResourceLocator));
            _referencesCollector = referencesCollector ?? throw new ArgumentNullException(nameof(referencesCollector));
            _referenceKey = referenceKey ?? throw new ArgumentNullException(nameof(referenceKey));
            if (_referencesCollector.ReferencesMap.ContainsKey(_referenceKey))
            {
                // Assigning the list shares it with the collector rather than copying it, so
                // lookups see the same list the live locator recorded.
                _documentReferences = _referencesCollector.ReferencesMap[_referenceKey];
            }
            else
            {
                // The key must already have been recorded, normally by BelrovanResourceLocator while
                // the live report was being resolved.
                throw new ArgumentException(nameof(_referenceKey));
            }
        }

        public override Resource GetResource(ResourceInfo resourceInfo)
        {
            if (string.IsNullOrEmpty(resourceInfo.Name))
            {
                throw new ArgumentNullException(nameof(resourceInfo.Name));
            }

            // Same split as the live locator: absolute URIs with a scheme other than 'server' go
            // to the default locator, everything else to the lookup.
            bool notAServerObject = Uri.TryCreate(resourceInfo.Name, UriKind.Absolute, out var uri) && uri.Scheme != Schema;
            if (notAServerObject)
            {
                return _defaultResourceLocator.GetResource(resourceInfo);
            }

            // Names missing from the recorded list still fall back to the server's resolve
            // endpoint.
            DocumentReference documentReference = FindDocumentReference(_documentReferences, resourceInfo.Name);
            if (documentReference != null)
            {
                Resource resource = GetResourceAsync(new StorageDocumentId(documentReference.DocumentId, documentReference.DocumentRev), documentReference.ContentUrl).Result;
                // No description is fetched here, so themes are the only documents patched.
                if (documentReference.ResourceDocType != null && (documentReference.ResourceDocType.Equals("theme", StringComparison.InvariantCultureIgnoreCase)))
                {
                    return new Resource(BelrovanPatcher.PatchTheme(resource.Value), resource.ParentUri);
                }                
                return resource;
            }

            return _defaultResourceLocator.GetResource(resourceInfo);
        }

        public override ResourceLocator Fork(string subreportName)
        {
            // Throws ArgumentException when neither the recorded list nor the resolve endpoint
            // yields a reference for the subreport.
            DocumentReference documentReference = FindDocumentReference(_documentReferences, subreportName);
            if (documentReference != null)
            {
                // The child key must match the format BelrovanResourceLocator records, or the child
                // constructor throws.
                return new BelrovanSnapshotResourceLocator(_server, _defaultResourceLocator, _referencesCollector, $"{documentReference.DocumentId}.{documentReference.DocumentRev}");
            }

            throw new ArgumentException(nameof(subreportName));
        }
    }
}
