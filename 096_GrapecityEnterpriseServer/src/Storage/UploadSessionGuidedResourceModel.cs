/*
 * Flattens a guided resource reference into plain string and number fields so it can be stored
 * with an upload session, and rebuilds it.
 */
using Grapecity.Enterprise.Server.Plugins;

namespace Grapecity.Enterprise.Server.Storage
{
    public class UploadSessionGuidedResourceModel
    {
        public string RscRefType { get; set; }
        public string RscRefName { get; set; }
        public string DocumentName { get; set; }
        public string DbRefId { get; set; }
        public int? DbRefRev { get; set; }

        public GuidedResourceRef ToGuidedResourceRef()
        {
            // A DbReference is always created, even when DbRefId and DbRefRev are both null. A
            // reference that had no database part therefore comes back with an empty one.
            ResourceRef rsc = new ResourceRef(RscRefType, RscRefName);
            var db = new DbReference() { Id = DbRefId, Rev = DbRefRev };
            return new GuidedResourceRef(rsc, DocumentName, db);
        }

        /// <summary>
        /// Null-conditional access turns a missing DbReference into two null fields. Reference
        /// itself must not be null.
        /// </summary>
        public static UploadSessionGuidedResourceModel FromGuidedResourceRef(GuidedResourceRef grRef)
        {
            return new UploadSessionGuidedResourceModel
            {
                RscRefType = grRef.Reference.DocumentType,
                RscRefName = grRef.Reference.ResourceName,
                DocumentName = grRef.DocumentName,
                DbRefId = grRef.DbReference?.Id,
                DbRefRev = grRef.DbReference?.Rev
            };
        }
    }
}
