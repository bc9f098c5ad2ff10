namespace Belrovan.SharedResources.Plugin.Models;

/// <summary>
/// What a custom visual answer depends on; its hash is the answer's ETag, so a changed
/// configuration, modification time or licence state gives a new ETag.
/// </summary>
public class CustomVisualCacheModel
{
    public CustomVisualCacheModel(string documentId, string modified, string configuration, CVLicenseValidateStatus validateStatus)
    {
        DocumentId = documentId;
        Modified = modified;
        Configuration = configuration;
        ValidateStatus = validateStatus;
    }

    public string DocumentId { get; }
    public string Modified { get; }
    public string Configuration { get; }
    public CVLicenseValidateStatus ValidateStatus { get; }
}
