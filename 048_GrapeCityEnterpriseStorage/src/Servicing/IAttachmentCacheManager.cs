/*
 * Caches attachments by id in two separate forms, deserialized objects and chunked stream content,
 * with get, set and remove methods for each form. Enabled reports whether the cache is on, and
 * object entries are stored with an approximate size supplied by the caller.
 */
using Microsoft.Extensions.Caching.Memory;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal interface IAttachmentCacheManager
    {
        bool Enabled { get; }

        bool TryGetAttachmentObject<TValue>(string attachmentId, out TValue attachmentObject) where TValue : class;
        void SetAttachmentObject<TValue>(string attachmentId, TValue attachmentObject, long approximateSize) where TValue : class;
        bool TryGetAttachmentStream(string attachmentId, out AttachmentChunkComplex attachment);
        void SetAttachmentStream(string attachmentId, AttachmentChunkComplex attachment);

        void RemoveAttachmentObject(string attachmentId);
        void RemoveAttachmentStream(string attachmentId);
    }
}
