using Grapecity.Enterprise.Server.Plugins;
using System.Collections.Generic;
using System.Linq;
using Grapecity.Enterprise.Server.Storage;

namespace Grapecity.Enterprise.Server.Services.UploadService
{
    /// <summary>
    /// Keeps every reference found by the plugin in exactly one list, resolved or unresolved, and
    /// moves references between the lists as they are resolved or released.
    /// </summary>
    public class ValidatedFile : IValidatedFile
    {
        private readonly List<ResolvedResourceRef> _resolvedResourceRefs = new List<ResolvedResourceRef>();

        private readonly List<GuidedResourceRef> _unresolvedResourceRefs = new List<GuidedResourceRef>();

        /// <summary>
        /// Name of the plugin that has validated this file.
        /// </summary>
        public string AssociatedPlugin { get; }

        /// <summary>
        /// Gets type of the document that is inferred by the plugin which is associated with this file.
        /// </summary>
        public string DocumentType { get; }

        /// <summary>
        /// Gets associated errors.
        /// </summary>
        public List<UploadException> Errors { get; }

        /// <summary>
        /// Gets the document action to take on this uploaded file (Such as "Insert" and "Update").
        /// </summary>
        public DocumentAction? Action { get; set; }

        /// <summary>
        /// Gets the available actions that can be taken on this document.
        /// </summary>
        public DocumentAction? AvailableActions { get; set; }

        /// <summary>
        /// Gets warnings associated with this file.
        /// </summary>
        public List<UploadException> Warnings { get; }

        /// <summary>
        /// Gets references found by the associated plugin in this file.
        /// </summary>
        public IEnumerable<GuidedResourceRef> References => _resolvedResourceRefs.Select(r => r.ResourceRef)
            .Concat(_unresolvedResourceRefs).ToList();

        public IEnumerable<ResolvedResourceRef> ResolvedResourceRefs { get => _resolvedResourceRefs; }

        public bool HasUnresolvedRefs => _unresolvedResourceRefs.Any();

        public IEnumerable<GuidedResourceRef> UnresolvedReferences { get => _unresolvedResourceRefs; }

        /// <summary>
        /// Extended document info type.
        /// </summary>
        public string ExtendedDocumentInfoType { get; set; }

        /// <summary>
        /// Extended document info.
        /// </summary>
        public string ExtendedDocumentInfo { get; set; }

        /// <summary>
        /// Constructs a validated file object.
        /// </summary>
        /// <param name="associatedPlugin">Name of the plugin that has validated the file.</param>
        /// <param name="documentType">Inferred document type by plugin.</param>
        /// <param name="unresolvedReferences">References found by plugin.</param>
        public ValidatedFile(string associatedPlugin, string documentType,
            IReadOnlyList<GuidedResourceRef> unresolvedReferences,
            IReadOnlyList<ResolvedResourceRef> resolvedReferences,
            IReadOnlyList<UploadException> errors,
            string extendedDocInfoType, string extendedDocInfo, DocumentAction? availableDocumentActions,
            DocumentAction? action, IReadOnlyList<UploadException> warnings)
        {
            AssociatedPlugin = associatedPlugin;
            DocumentType = documentType;
            if (unresolvedReferences != null)
            {
                // The lists are copied, so later changes to the caller's lists do not affect this
                // object.
                _unresolvedResourceRefs = unresolvedReferences.ToList();
            }

            if (resolvedReferences != null)
            {
                _resolvedResourceRefs = resolvedReferences.ToList();
            }

            Errors = errors == null ? new List<UploadException>() : errors.ToList();
            Warnings = warnings == null ? new List<UploadException>() : warnings.ToList();
            ExtendedDocumentInfoType = extendedDocInfoType;
            ExtendedDocumentInfo = extendedDocInfo;
            AvailableActions = availableDocumentActions;
            // An explicit action wins. Otherwise Insert is preferred over Replace when both are
            // available; with neither, Action stays null.
            if (action.HasValue)
            {
                Action = action.Value;
            }
            else
            {
                if (availableDocumentActions.HasValue && availableDocumentActions.Value.HasFlag(DocumentAction.Insert))
                {
                    Action = DocumentAction.Insert;
                }
                else if (availableDocumentActions.HasValue && availableDocumentActions.Value.HasFlag(DocumentAction.Replace))
                {
                    Action = DocumentAction.Replace;
                }
            }
        }

        /// <summary>
        /// Returns true if anything changed. A duplicate resolved reference is not added again, yet
        /// unresolved entries matching its Reference are still removed.
        /// </summary>
        public bool SetResolvedReference(ResolvedResourceRef resolvedResourceRef)
        {
            bool ret = false;

            if (!_resolvedResourceRefs.Any(r => r.ResourceRef.Equals(resolvedResourceRef.ResourceRef)))
            {
                _resolvedResourceRefs.Add(resolvedResourceRef);
                ret = true;
            }

            // Matches on the Reference value alone, so every unresolved entry with the same
            // reference is cleared at once.
            var existing = _unresolvedResourceRefs.Where(r => r.Reference.Equals(resolvedResourceRef.ResourceRef.Reference)).ToList();
            foreach (var e in existing)
            {
                _unresolvedResourceRefs.Remove(e);
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Only the first resolved reference pointing at the file ID is released; any others with
        /// the same ID stay resolved.
        /// </summary>
        public bool RemoveResolvedReference(string fileId)
        {
            var fileRef = _resolvedResourceRefs.FirstOrDefault(r => r.ResourceId == fileId);
            if (fileRef != null)
            {
                _resolvedResourceRefs.Remove(fileRef);

                // The released reference goes back to the unresolved list unless an equal one is
                // already there, so HasUnresolvedRefs becomes true again.
                if (!_unresolvedResourceRefs.Any(r => r.Equals(fileRef.ResourceRef)))
                {
                    _unresolvedResourceRefs.Add(fileRef.ResourceRef);
                }

                return true;
            }

            return false;
        }

        public bool IsResolvedReference(GuidedResourceRef resourceRef, out ResolvedResourceRef resolvedRef)
        {
            // Compares the ResourceRef of each ResolvedResourceRef with the guided
            // reference.
            resolvedRef = _resolvedResourceRefs.Find(r => r.ResourceRef.Equals(resourceRef));
            return resolvedRef != null;
        }
    }
}
