/*
 * Wraps a readable stream supplied by the caller as a result directive and returns that same
 * stream from GetStream. The first Dispose closes the stream unless leaveOpen was set.
 */
using System;
using System.IO;

namespace Grapecity.Enterprise.Scheduler.Facade.Models.ReadStreamDirective
{

    public sealed class RawStreamResultDirective : IReadResultDirective, IDisposable
    {
        bool disposedValue;
        Stream _stream;
        bool _leaveOpen;
        public RawStreamResultDirective(Stream stream, bool leaveOpen = false)
        {
            // Only readability is checked here, and a null stream throws NullReferenceException at
            // this call.
            if (!stream.CanRead)
            {
                throw new ArgumentException("The stream must be readable");
            }
            _stream = stream;
            _leaveOpen = leaveOpen;
        }

        public Stream GetStream()
        {
            return _stream;
        }

        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (!_leaveOpen)
                    {
                        _stream?.Close();
                    }
                }
                // The reference is dropped even when leaveOpen is true, so GetStream returns null
                // after Dispose. disposedValue makes any later Dispose call a no-op.
                _stream = null;
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
