/*
 * Two resolved resource references that record where the resolved content lives. One carries the
 * id of a stored document, the other the id of a file inside an upload session. Both pass the
 * reference and its resolve priority to the shared base.
 */
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services.UploadService;

public class ResourceRefToDb : ResolvedResourceRef
{
    public string DocumentId { get; }
    public ResourceRefToDb(GuidedResourceRef resourceRef, ResolvePriority resolvePriority, string documentId) : base(resourceRef, resolvePriority) { DocumentId = documentId; }
}

public class ResourceRefToSessionFile : ResolvedResourceRef
{
    public UploadSession.FileId FileId { get; }
    public ResourceRefToSessionFile(GuidedResourceRef resourceRef, ResolvePriority resolvePriority, UploadSession.FileId fileId) : base(resourceRef, resolvePriority) { FileId = fileId; }
}
