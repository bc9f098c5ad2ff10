/*
 * Storage record for indexed data, keyed by a composite index over dataset id and tenant id. Only
 * the dataset id is marked required, so the tenant id may be null.
 */
using GrapeCity.Enterprise.Storage.Facade.Annotations;

namespace Grapecity.Enterprise.Server.Dataset
{
    [CompositeIndex(true, nameof(DatasetDocId), nameof(TenantId))]
    internal class IndexedDataDocument
    {
        [Required]
        public string DatasetDocId { get; set; }
        public string TenantId { get; set; }

        public int? SerializeType { get; set; }
    }
}
