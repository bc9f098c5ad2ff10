/*
 * Builds attachment streams around caller-supplied callbacks. Read streams take initial chunk
 * data, the attachment id and a callback, sync or async, that turns a read context into a
 * ReadChunkResult. Write streams take a first context object and a callback that maps a write
 * context to an object.
 */
using System;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal interface IAttachmentStreamFactory
    {
        ReadableAttachmentStream CreateReadStream(Func<ReadableAttachmentStreamContext, ReadChunkResult> readChunk, ReadChunkResult initialData, string attachmentId);
        ReadableAttachmentStream CreateAsyncReadStream(Func<ReadableAttachmentStreamContext, Task<ReadChunkResult>> readChunk, ReadChunkResult initialData, string attachmentId);

        WritableAttachmentStream CreateWriteStream(Func<WritableAttachmentStreamContext, object> action, object firstContextData);
        WritableAttachmentStream CreateAsyncWriteStream(Func<WritableAttachmentStreamContext, Task<object>> action, object firstContextData);
    }
}
