/*
 * Defines the stored attachment record: an id, a previous id, an indexed owner collection and raw
 * bytes. The generic subclass maps to the singleton "_attachment" collection and can be built by
 * copying a non-generic record.
 */
using GrapeCity.Enterprise.Storage.Annotations;

namespace GrapeCity.Enterprise.Storage.Models
{
#pragma warning disable

    [StorageCollection("_attachment", Singleton = true)]
    internal class AttachmentStore<TPlugin> : AttachmentStore
    {
        public AttachmentStore()
        {
        }

        /// <summary>
        /// Data is assigned by reference, so both records share one byte array.
        /// </summary>
        internal AttachmentStore(AttachmentStore store)
        {
            Id = store.Id;
            OwnerCollection = store.OwnerCollection;
            Data = store.Data;
            PreviousId = store.PreviousId;
        }
    }

    internal class AttachmentStore
    {
        public string Id { get; set; }

        public string PreviousId { get; set; }

        [StorageIndex(StorageIndexType.Plain)]
        public string OwnerCollection { get; set; }

        public byte[] Data { get; set; }
    }

#pragma warning restore
}
