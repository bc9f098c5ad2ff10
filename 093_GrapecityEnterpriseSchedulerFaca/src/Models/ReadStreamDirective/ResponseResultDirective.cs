/*
 * Wraps a dictionary result and, on request, serializes it as JSON into a new in-memory stream
 * that is rewound to its start. Each GetStream call builds a fresh MemoryStream and replaces the
 * stored one, and Dispose closes only the stored one. A null result yields an empty stream.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Grapecity.Enterprise.Scheduler.Facade.Models.ReadStreamDirective
{
    public sealed class ResponseResultDirective : IReadResultDirective, IDisposable
    {
        private bool disposedValue;
        private Stream _stream;
        private IDictionary<string, object> _result;

        public ResponseResultDirective(IDictionary<string, object> result)
        {
            _result = result;
        }

        private void Serialize(IDictionary<string, object> result, Stream stream)
        {
            // leaveOpen keeps the MemoryStream usable after both writers are disposed, so the
            // caller can still read it.
            using (var streamWriter = new StreamWriter(stream, leaveOpen: true))
            using (var writer = new JsonTextWriter(streamWriter))
            {
                var serializer = JsonSerializer.CreateDefault();
                serializer.Serialize(writer, result);
                writer.Flush();
            }
        }

        public Stream GetStream()
        {
            InitStream();
            return _stream;
        }

        private void InitStream()
        {
            _stream = new MemoryStream();
            if (_result is not null)
            {
                Serialize(_result, _stream);
                // Rewinding lets readers start at the first JSON byte rather than at the end of
                // the written data.
                _stream.Position = 0;
            }
        }

        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _stream?.Close();
                }

                // Clearing fields and setting the flag makes any later Dispose call do nothing.
                _result = null;
                _stream = null;
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
