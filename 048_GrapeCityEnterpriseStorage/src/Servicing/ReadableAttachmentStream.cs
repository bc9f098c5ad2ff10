namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// Forward-only stream over the chunks of one attachment; each next chunk is loaded when the
    /// one before is used up. Once read to the end, the chunks go into the attachment cache.
    /// </summary>
    internal class ReadableAttachmentStream : Stream
    {
        private readonly Func<ReadableAttachmentStreamContext, ReadChunkResult> _readChunk;
        private readonly Func<ReadableAttachmentStreamContext, Task<ReadChunkResult>> _readChunkAsync;
        private readonly IAttachmentCacheManager _cacheManager;
        private readonly string _attachmentId;
        private readonly List<byte[]> _chunks = new List<byte[]>();

        private byte[] _current;
        private int _offset;
        private object _nextContext;
        private long _position;
        private bool _ended;

        /// <summary>
        /// Raised once, with the total size read, when the last chunk has been read.
        /// </summary>
        public event Action<long> OnReadToEnd;

        public ReadableAttachmentStream(Func<ReadableAttachmentStreamContext, ReadChunkResult> readChunk,
            Func<ReadableAttachmentStreamContext, Task<ReadChunkResult>> readChunkAsync,
            ReadChunkResult initialData, string attachmentId, IAttachmentCacheManager cacheManager)
        {
            _readChunk = readChunk;
            _readChunkAsync = readChunkAsync;
            _attachmentId = attachmentId;
            _cacheManager = cacheManager;
            TakeChunk(initialData);
        }

        private void TakeChunk(ReadChunkResult chunk)
        {
            byte[] data;
            if (chunk.StreamOrData is Stream s)
            {
                using var ms = new MemoryStream();
                s.CopyTo(ms);
                data = ms.ToArray();
            }
            else
            {
                data = chunk.StreamOrData as byte[] ?? Array.Empty<byte>();
            }
            _chunks.Add(data);
            _current = data;
            _offset = 0;
            _nextContext = chunk.OutputContext;
        }

        private void ReachEnd()
        {
            if (_ended)
                return;
            _ended = true;
            if (_cacheManager != null && _cacheManager.Enabled)
            {
                _cacheManager.SetAttachmentStream(_attachmentId, new AttachmentChunkComplex(_chunks));
            }
            OnReadToEnd?.Invoke(_position);
        }

        private int CopyOut(Span<byte> buffer)
        {
            var n = Math.Min(buffer.Length, _current.Length - _offset);
            _current.AsSpan(_offset, n).CopyTo(buffer);
            _offset += n;
            _position += n;
            return n;
        }

        public override int Read(byte[] buffer, int offset, int count) => Read(buffer.AsSpan(offset, count));

        public override int Read(Span<byte> buffer)
        {
            if (buffer.Length == 0)
                return 0;
            while (_offset >= _current.Length)
            {
                if (_nextContext == null)
                {
                    ReachEnd();
                    return 0;
                }
                var context = new ReadableAttachmentStreamContext { PreviousContext = _nextContext };
                TakeChunk(_readChunk != null
                    ? _readChunk(context)
                    : _readChunkAsync(context).ConfigureAwait(false).GetAwaiter().GetResult());
            }
            return CopyOut(buffer);
        }

        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            => ReadAsync(buffer.AsMemory(offset, count), cancellationToken).AsTask();

        public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
        {
            if (buffer.Length == 0)
                return 0;
            while (_offset >= _current.Length)
            {
                if (_nextContext == null)
                {
                    ReachEnd();
                    return 0;
                }
                var context = new ReadableAttachmentStreamContext { PreviousContext = _nextContext };
                TakeChunk(_readChunkAsync != null ? await _readChunkAsync(context) : _readChunk(context));
            }
            return CopyOut(buffer.Span);
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => _position;
            set => throw new NotSupportedException();
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }
}
