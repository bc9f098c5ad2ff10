namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// One chunk handed to a readable attachment stream: its bytes (a byte array or a stream) and
    /// the context that loads the next chunk; a null context means this is the last chunk.
    /// </summary>
    internal class ReadChunkResult
    {
        public object StreamOrData { get; set; }

        public object OutputContext { get; set; }
    }

    internal class ReadableAttachmentStreamContext
    {
        /// <summary>
        /// The OutputContext of the chunk read before.
        /// </summary>
        public object PreviousContext { get; set; }
    }

    internal class WritableAttachmentStreamContext
    {
        /// <summary>
        /// What the chunk writer returned for the chunk before, or the first context data.
        /// </summary>
        public object PreviousDataContext { get; set; }

        /// <summary>
        /// The bytes of the chunk to be stored.
        /// </summary>
        public MemoryStream Stream { get; set; }
    }

    internal static class AttachmentChunkStreamExtensions
    {
        /// <summary>
        /// The written bytes of the chunk, without the unused part of the buffer.
        /// </summary>
        public static byte[] GetArray(this MemoryStream stream) => stream.ToArray();
    }
}
