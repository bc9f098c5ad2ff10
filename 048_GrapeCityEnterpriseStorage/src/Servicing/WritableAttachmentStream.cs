namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// Write-only stream that cuts what is written into chunks of at most the maximum chunk size and
    /// hands each full chunk to the chunk writer; the last chunk is written when the stream is
    /// disposed. The first chunk is always written, so an empty upload still has its id.
    /// </summary>
    internal class WritableAttachmentStream : Stream
    {
        private readonly Func<WritableAttachmentStreamContext, object> _writeChunk;
        private readonly Func<WritableAttachmentStreamContext, Task<object>> _writeChunkAsync;
        private readonly int _maxChunkSize;

        private MemoryStream _buffer = new MemoryStream();
        private object _context;
        private bool _anyChunkWritten;
        private bool _disposed;
        private long _position;

        public WritableAttachmentStream(Func<WritableAttachmentStreamContext, object> writeChunk,
            Func<WritableAttachmentStreamContext, Task<object>> writeChunkAsync, object firstContextData, int maxChunkSize)
        {
            _writeChunk = writeChunk;
            _writeChunkAsync = writeChunkAsync;
            _context = firstContextData;
            _maxChunkSize = maxChunkSize > 0 ? maxChunkSize : int.MaxValue;
        }

        private WritableAttachmentStreamContext TakeChunk()
        {
            var context = new WritableAttachmentStreamContext { PreviousDataContext = _context, Stream = _buffer };
            _buffer = new MemoryStream();
            _anyChunkWritten = true;
            return context;
        }

        private void WriteChunk()
        {
            var context = TakeChunk();
            _context = _writeChunk != null
                ? _writeChunk(context)
                : _writeChunkAsync(context).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        private async Task WriteChunkAsync()
        {
            var context = TakeChunk();
            _context = _writeChunkAsync != null ? await _writeChunkAsync(context) : _writeChunk(context);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                if (_buffer.Length >= _maxChunkSize)
                    WriteChunk();
                var n = (int)Math.Min(count, _maxChunkSize - _buffer.Length);
                _buffer.Write(buffer, offset, n);
                offset += n;
                count -= n;
                _position += n;
            }
        }

        public override async Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            while (count > 0)
            {
                if (_buffer.Length >= _maxChunkSize)
                    await WriteChunkAsync();
                var n = (int)Math.Min(count, _maxChunkSize - _buffer.Length);
                _buffer.Write(buffer, offset, n);
                offset += n;
                count -= n;
                _position += n;
            }
        }

        public override ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken cancellationToken = default)
            => new ValueTask(WriteAsync(buffer.ToArray(), 0, buffer.Length, cancellationToken));

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
                if (!_anyChunkWritten || _buffer.Length > 0)
                    WriteChunk();
            }
            base.Dispose(disposing);
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => !_disposed;
        public override long Length => _position;

        public override long Position
        {
            get => _position;
            set => throw new NotSupportedException();
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
