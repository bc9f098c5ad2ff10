using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server
{
    /// <summary>
    /// Wraps a request body and keeps a copy of what the application reads from it, up to a limit,
    /// so the request log can show the body (Content) after the request ran.
    /// </summary>
    public class RequestBufferingStream : Stream
    {
        private readonly Stream _inner;
        private readonly int _limit;
        private readonly Encoding _encoding;
        private readonly MemoryStream _buffer = new MemoryStream();

        public RequestBufferingStream(Stream inner, int limit, Encoding encoding)
        {
            _inner = inner ?? throw new ArgumentNullException(nameof(inner));
            _limit = limit;
            _encoding = encoding ?? Encoding.UTF8;
        }

        /// <summary>
        /// The text read so far (at most the limit's worth of bytes).
        /// </summary>
        public string Content => _encoding.GetString(_buffer.GetBuffer(), 0, (int)_buffer.Length);

        private void Keep(byte[] buffer, int offset, int count)
        {
            var room = _limit - (int)_buffer.Length;
            if (count > 0 && room > 0)
            {
                _buffer.Write(buffer, offset, Math.Min(count, room));
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            var read = _inner.Read(buffer, offset, count);
            Keep(buffer, offset, read);
            return read;
        }

        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            var read = await _inner.ReadAsync(buffer, offset, count, cancellationToken);
            Keep(buffer, offset, read);
            return read;
        }

        public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
        {
            var read = await _inner.ReadAsync(buffer, cancellationToken);
            if (read > 0)
            {
                var copy = buffer.Slice(0, read).ToArray();
                Keep(copy, 0, read);
            }
            return read;
        }

        public override bool CanRead => _inner.CanRead;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => _inner.Length;
        public override long Position { get => _inner.Position; set => throw new NotSupportedException(); }
        public override void Flush() => _inner.Flush();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _buffer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
