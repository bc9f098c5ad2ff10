/*
 * Storage records for resources: ResourceModel holds a resource's type, module and bytes, and
 * ResourceReference links a document id to a resource id, where Deleted marks a link as withdrawn
 * while keeping the record.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using System;

namespace Grapecity.Enterprise.Server.Services
{
    internal class ResourceModel : ICloneable
    {
        internal ResourceType ResourceType { get; set; }
        internal string Module { get; set; }
        internal byte[] Data { get; set; }
        [Obsolete("Now use the model envelope lastModified to determine if it is a new resource")]
        internal bool IsNew { get; set; }

        public object Clone()
        {
            // The copy is shallow, so the clone shares the same Data array and any change to its
            // bytes also shows in the original.
            return new ResourceModel
            {
                ResourceType = this.ResourceType,
                Module = this.Module,
                Data = this.Data,
                IsNew = this.IsNew,
            };
        }
    }

    [CompositeIndex(true, nameof(DocumentId), nameof(ResourceId))]
    internal class ResourceReference
    {
        internal string DocumentId { get; set; }
        internal string ResourceId { get; set; }
        [Index(false)]
        internal bool? Deleted { get; set; }
    }
}
