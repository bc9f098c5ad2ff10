/*
 * Describes an uploaded file after validation: its associated plugin, its resource references
 * before and after resolution, and the document actions allowed and chosen. Only the two nullable
 * action properties can be set.
 */
using System.Collections.Generic;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;

namespace Grapecity.Enterprise.Server.Services.UploadService
{
    public interface IValidatedFile
    {
        string AssociatedPlugin { get; }
        IEnumerable<GuidedResourceRef> References { get; }
        IEnumerable<ResolvedResourceRef> ResolvedResourceRefs { get; }
        DocumentAction? AvailableActions { get; set; }
        DocumentAction? Action { get; set; }
    }
}
