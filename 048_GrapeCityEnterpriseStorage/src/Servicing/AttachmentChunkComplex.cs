namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// The whole content of an attachment as its list of chunks, kept in the attachment cache and
    /// replayed from the start on each read.
    /// </summary>
    internal class AttachmentChunkComplex
    {
        private readonly IReadOnlyList<byte[]> _chunks;

        public AttachmentChunkComplex(IEnumerable<byte[]> chunks)
        {
            _chunks = chunks.ToList();
        }

        public long Size => _chunks.Sum(c => (long)c.Length);

        public Stream ReadFromStart()
        {
            if (_chunks.Count == 1)
            {
                return new MemoryStream(_chunks[0], false);
            }

            var ms = new MemoryStream((int)Size);
            foreach (var chunk in _chunks)
            {
                ms.Write(chunk, 0, chunk.Length);
            }
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }
    }
}
