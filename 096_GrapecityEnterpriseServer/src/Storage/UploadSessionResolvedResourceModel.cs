/*
 * The storage form of a resolved resource: its id and resolve priority, plus the guided reference
 * it came from, nested as a guided resource model.
 */
using Grapecity.Enterprise.Server.Plugins;

namespace Grapecity.Enterprise.Server.Storage
{
    public class UploadSessionResolvedResourceModel
    {
        public string ResourceId { get; set; }
        public ResolvePriority ResolvePriority { get; set; }
        public UploadSessionGuidedResourceModel GuidedResourceInfo { get; set; }

        public ResolvedResourceRef ToResolvedResourceRef()
        {
            // GuidedResourceInfo must be set; if it is null, this throws.
            return new ResolvedResourceRef(ResourceId, GuidedResourceInfo.ToGuidedResourceRef(), ResolvePriority);
        }

        /// <summary>
        /// The nested reference goes through the guided model, so a missing DbReference becomes
        /// null fields in the same way.
        /// </summary>
        public static UploadSessionResolvedResourceModel FromResolvedResourceRef(ResolvedResourceRef rrRef)
        {
            return new UploadSessionResolvedResourceModel()
            {
                ResourceId = rrRef.ResourceId,
                ResolvePriority = rrRef.ResolvePriority,
                GuidedResourceInfo = UploadSessionGuidedResourceModel.FromGuidedResourceRef(rrRef.ResourceRef)
            };
        }
    }
}
