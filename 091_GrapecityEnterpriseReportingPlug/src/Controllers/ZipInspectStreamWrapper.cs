/*
 * Wraps a write-only stream and forwards every byte unchanged to the inner stream. Before
 * forwarding, it feeds the same bytes to a zip parser that runs as an enumerator of states. Each
 * state says how many bytes it needs next. The wrapper collects that many bytes into a local
 * buffer, exposes them with their absolute stream offset through the parser's SharedBuffer and
 * Position, and then advances the enumerator. The parser reports entries through CallbackWrapper,
 * and the Completed state stops inspection for the rest of the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Reporting.Plugin.Controllers
{
    /// <summary>
    /// Holds the name, offset, compressed and uncompressed lengths and compression method of an
    /// entry, as handed to the entry callback.
    /// </summary>
    public sealed class ZipFileEntry
    {
        public ZipFileEntry(string fileName, long offset, long compressedLength, long length, short compressionMethod)
        {
            FileName = fileName;
            Offset = offset;
            CompressedLength = compressedLength;
            Length = length;
            CompressionMethod = compressionMethod;
        }

        public string FileName { get; }
        public long Offset { get; }
        public long CompressedLength { get; }
        public long Length { get; }
        public short CompressionMethod { get; }
    }

    public class ZipInspectStreamWrapper : Stream
    {
        private readonly Action<ZipFileEntry> _callback;
        private readonly Stream _stream;
        private readonly InspectZipStream _inspectZipStream;
        /// <summary>
        /// The parse sequence is kept so that a fresh enumerator can be started when the current
        /// one runs out.
        /// </summary>
        private readonly IEnumerable<IZipParseState> _stateEnumerable;

        private IEnumerator<IZipParseState> _stateEnumerator;
        /// <summary>
        /// For a fixed count this holds exactly that many bytes; in unknown-length mode it is a
        /// sliding window of the last four bytes.
        /// </summary>
        private byte[] _localBuffer;
        private int _count;
        /// <summary>
        /// Index into the caller's current write buffer; it carries across loop passes within one
        /// Inspect call and is reset when that buffer is used up.
        /// </summary>
        private int _currentPosition;
        /// <summary>
        /// Counts every byte written, including bytes written after parsing has completed.
        /// </summary>
        private long _position;

        public ZipInspectStreamWrapper(Stream stream, Action<ZipFileEntry> callback)
        {
            _stream = stream ?? throw new ArgumentNullException(nameof(stream));
            _callback = callback;

            _inspectZipStream = new InspectZipStream(CallbackWrapper);
            _stateEnumerable = _inspectZipStream.Parse();
            _stateEnumerator = _stateEnumerable.GetEnumerator();
        }

        /// <summary>
        /// The inner stream is flushed first, so everything written so far reaches it before the
        /// caller sees the entry.
        /// </summary>
        private void CallbackWrapper(ZipFileEntry info)
        {
            if (_callback != null)
            {
                _stream.Flush();
                _callback(info);
            }
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Position
        {
            get => _position;
            set => throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Inspection runs before _position is advanced, so the parser sees offsets relative to
            // the start of this write.
            Inspect(buffer, offset, count);
            _position += count;
            _stream.Write(buffer, offset, count);
        }

        public override void WriteByte(byte value)
        {
            Inspect(new[] { value }, 0, 1);
            _position += 1;
            _stream.WriteByte(value);
        }

        public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            // Inspection is synchronous; only the write to the inner stream is asynchronous.
            Inspect(buffer, offset, count);
            _position += count;
            return _stream.WriteAsync(buffer, offset, count, cancellationToken);
        }

        private void Inspect(byte[] buffer, int offset, int count)
        {
            // Before the first MoveNext, Current is null, so bytesRequired is 0. The first
            // Accumulate then succeeds without consuming bytes and only serves to start the
            // enumerator.
            int bytesRequired = _stateEnumerator.Current?.BytesRequired ?? 0;
            // Compared by reference against the shared Completed instance; once reached, later
            // writes pass through uninspected.
            if (_stateEnumerator.Current == ZipParseState.Completed)
            {
                return;
            }

            while (bytesRequired >= 0 && Accumulate(buffer, offset, count, bytesRequired))
            {
                if (!_stateEnumerator.MoveNext())
                {
                    // A finished parse restarts from a new enumerator. Its null Current gives a
                    // zero-byte step, after which it moves to the parser's first state.
                    _stateEnumerator = _stateEnumerable.GetEnumerator();
                }

                bytesRequired = _stateEnumerator.Current?.BytesRequired ?? 0;
                if (bytesRequired < 0)
                {
                    break;
                }

                _count = 0;

                // The unknown-length sentinel gets a four-byte window instead of an
                // int.MaxValue-sized buffer.
                _localBuffer = new byte[bytesRequired != int.MaxValue ? bytesRequired : 4];
            }
        }

        private bool Accumulate(byte[] buffer, int offset, int count, int bytesRequired)
        {
            if (bytesRequired == int.MaxValue)
            {
                // Reads byte by byte until the last four bytes, taken as an Int32 in machine byte
                // order, equal 0x08074B50. A fresh window is all zeros, so at least four bytes are
                // always read.
                return Read(buffer, offset, count, () => BitConverter.ToInt32(_localBuffer, 0) != 0x08074B50);
            }

            return Read(buffer, offset, count, () => _count < bytesRequired);
        }

        /// <summary>
        /// Moves every byte one place left, dropping the first, so that the caller can append at
        /// the end; after n appends to an n-byte buffer it holds those bytes in order.
        /// </summary>
        private void Shift(byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException(nameof(buffer));
            }

            for (int i = 1; i < buffer.Length; i++)
            {
                buffer[i - 1] = buffer[i];
            }
        }

        private bool Read(byte[] buffer, int offset, int count, Func<bool> condition)
        {
            // Returning false means this write ran out before the state was satisfied. The partial
            // buffer and _count are kept, and the next write continues filling it.
            while (condition())
            {
                if (_currentPosition < count)
                {
                    Shift(_localBuffer);
                    _localBuffer[_localBuffer.Length - 1] = buffer[offset + _currentPosition++];
                    ++_count;
                }
                else
                {
                    _currentPosition = 0;
                    return false;
                }
            }

            _inspectZipStream.SharedBuffer = _localBuffer;
            // Gives the absolute offset just past the last consumed byte: with 100 bytes written
            // before and 30 taken from this write, Position is 130.
            _inspectZipStream.Position = _position + _currentPosition;
            return true;
        }

        public override bool CanTimeout => _stream.CanTimeout;

        public override int ReadTimeout
        {
            get => _stream.ReadTimeout;
            set => _stream.ReadTimeout = value;
        }

        public override int WriteTimeout
        {
            get => _stream.WriteTimeout;
            set => _stream.WriteTimeout = value;
        }

        public override void Flush()
        {
            _stream.Flush();
        }

        public override Task FlushAsync(CancellationToken cancellationToken)
        {
            return _stream.FlushAsync(cancellationToken);
        }

        /// <summary>
        /// The inner stream is disposed only when disposing; the parse enumerator is disposed in
        /// both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _stream.Dispose();
            }
            _stateEnumerator?.Dispose();
        }

        public override long Length => throw new NotSupportedException();

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }
    }

    public interface IZipParseState
    {
        /// <summary>
        /// A positive count, int.MaxValue for unknown length, or a negative value for completion.
        /// </summary>
        int BytesRequired { get; }
    }

    public static class ZipParseState
    {
        public static IZipParseState Expect(int numberOfBytes)
        {
            return new ExpectMoreData(numberOfBytes);
        }

        /// <summary>
        /// int.MaxValue marks a run of unknown length ended by the four-byte marker check in
        /// Accumulate.
        /// </summary>
        public static readonly IZipParseState ExpectUnknownNumber = new ExpectMoreData(int.MaxValue);
        /// <summary>
        /// The negative count makes Inspect stop, and its identity is what Inspect checks for
        /// completion.
        /// </summary>
        public static readonly IZipParseState Completed = new ExpectMoreData(-1);

        private class ExpectMoreData : IZipParseState
        {
            private readonly int _bytesRequired;

            internal ExpectMoreData(int bytesRequired)
            {
                _bytesRequired = bytesRequired;
            }

            public int BytesRequired => _bytesRequired;
        }
    }
}
