/*
 * Describes a per-role permission entry for one record, identified by RefId and stored in
 * "_rowacl"; unlike the collection entry it has no Create value. The generic subclass adds no
 * members and maps to the same collection.
 */
using GrapeCity.Enterprise.Storage.Annotations;

namespace GrapeCity.Enterprise.Storage.Models
{
#pragma warning disable

    [StorageCollection("_rowacl")]
    internal class RowAcl<TEntity> : RowAcl
    {
        public RowAcl()
        {
        }
    }

    [StorageCollection("_rowacl")]
    internal class RowAcl : IRowAcl
    {
        public string Id { get; set; }

        public string RefId { get; set; }

        [StorageIndex(StorageIndexType.Plain)]
        public string Role { get; set; }

        public sbyte Read { get; set; }

        public sbyte Update { get; set; }

        public sbyte Delete { get; set; }

        public sbyte Execute { get; set; }

        public sbyte ChangePermission { get; set; }
    }

#pragma warning restore
}
