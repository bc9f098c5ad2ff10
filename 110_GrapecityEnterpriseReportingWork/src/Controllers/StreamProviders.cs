using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Core.Rendering;

namespace Grapecity.Enterprise.ReportingWorker.Controllers
{
    /// <summary>
    /// The response stream rendering writes to, once the fail check has passed.
    /// </summary>
    internal class ResponseContext
    {
        public Stream Stream { get; set; }

        public CancellationToken Token { get; set; }
    }

    internal class RenderingResult
    {
        public RenderingResult(int pageCount, bool isLastPageReached)
        {
            PageCount = pageCount;
            IsLastPageReached = isLastPageReached;
        }

        public int PageCount { get; }

        public bool IsLastPageReached { get; }
    }

    /// <summary>
    /// Passes writes on to a stream it does not own: disposing it leaves the inner stream open.
    /// </summary>
    internal sealed class WriteOnlyStreamWrapper : Stream
    {
        private readonly Stream _inner;

        public WriteOnlyStreamWrapper(Stream inner)
        {
            _inner = inner ?? throw new ArgumentNullException(nameof(inner));
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() => _inner.Flush();
        public override Task FlushAsync(CancellationToken cancellationToken) => _inner.FlushAsync(cancellationToken);
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => _inner.Write(buffer, offset, count);
        public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) => _inner.WriteAsync(buffer, offset, count, cancellationToken);
    }

    /// <summary>
    /// The primary stream is the response itself; secondary streams (such as the rendering
    /// status) stay with the provider.
    /// </summary>
    internal sealed class WebStreamProvider : IStreamProvider
    {
        private readonly Stream _output;
        private readonly CancellationToken _token;
        private readonly string _name;
        private StreamInfo _primary;
        private readonly List<StreamInfo> _secondary = new List<StreamInfo>();

        public WebStreamProvider(Stream output, CancellationToken token, string reportName, string fileExtension)
        {
            _output = output;
            _token = token;
            _name = (reportName ?? ExportController.DefaultReportName) + fileExtension;
        }

        public StreamInfo CreatePrimaryStream(string mimeType, string suggestedFileExtension)
        {
            _token.ThrowIfCancellationRequested();
            return _primary = new StreamInfo(new Uri(Uri.EscapeDataString(_name), UriKind.Relative), () => _output);
        }

        public StreamInfo GetPrimaryStream() => _primary;

        public StreamInfo CreateSecondaryStream(string relativeName, string mimeType, string suggestedFileExtension)
        {
            _token.ThrowIfCancellationRequested();
            var stream = new MemoryStream();
            var info = new StreamInfo(new Uri(Uri.EscapeDataString(relativeName), UriKind.Relative), () => stream);
            _secondary.Add(info);
            return info;
        }

        public StreamInfo[] GetSecondaryStreams() => _secondary.ToArray();
    }

    /// <summary>
    /// Each stream is an entry of a zip archive; the primary one is named after the report.
    /// </summary>
    internal sealed class ZipStreamProvider : IStreamProvider
    {
        private readonly ZipArchive _archive;
        private readonly CancellationToken _token;
        private StreamInfo _primary;
        private readonly List<StreamInfo> _secondary = new List<StreamInfo>();

        public ZipStreamProvider(ZipArchive archive, CancellationToken token)
        {
            _archive = archive;
            _token = token;
        }

        private StreamInfo Entry(string name)
        {
            _token.ThrowIfCancellationRequested();
            var entry = _archive.CreateEntry(name);
            return new StreamInfo(new Uri(Uri.EscapeDataString(name), UriKind.Relative), () => entry.Open());
        }

        public StreamInfo CreatePrimaryStream(string mimeType, string suggestedFileExtension)
        {
            return _primary = Entry(ExportController.DefaultReportName + NormalizeExtension(suggestedFileExtension));
        }

        public StreamInfo GetPrimaryStream() => _primary;

        public StreamInfo CreateSecondaryStream(string relativeName, string mimeType, string suggestedFileExtension)
        {
            var info = Entry(relativeName + NormalizeExtension(suggestedFileExtension));
            _secondary.Add(info);
            return info;
        }

        public StreamInfo[] GetSecondaryStreams() => _secondary.ToArray();

        private static string NormalizeExtension(string extension) =>
            string.IsNullOrEmpty(extension) || extension.StartsWith(".") ? extension : "." + extension;
    }

    /// <summary>
    /// Holds the output back until rendering asks for its first stream: that means the fail check
    /// has passed, so the response is started and the real provider is created over it.
    /// </summary>
    internal sealed class FailCheckStreamProvider : IStreamProvider
    {
        private readonly Func<ResponseContext, IStreamProvider> _createStreamProvider;
        private readonly CancellationToken _token;
        private readonly Func<Task<ResponseContext>> _onFailCheckPassed;
        private readonly object _lock = new object();
        private IStreamProvider _inner;

        public FailCheckStreamProvider(Func<ResponseContext, IStreamProvider> createStreamProvider, CancellationToken token, Func<Task<ResponseContext>> onFailCheckPassed)
        {
            _createStreamProvider = createStreamProvider;
            _token = token;
            _onFailCheckPassed = onFailCheckPassed;
        }

        private IStreamProvider Inner
        {
            get
            {
                lock (_lock)
                {
                    if (_inner == null)
                    {
                        var responseContext = _onFailCheckPassed();
                        responseContext.Wait(_token);
                        _inner = _createStreamProvider(responseContext.Result);
                    }
                    return _inner;
                }
            }
        }

        public bool IsPageCounting => _inner is IPageCountingStreamProvider;

        public int PageCount => (_inner as IPageCountingStreamProvider)?.PageCount ?? 0;

        public StreamInfo CreatePrimaryStream(string mimeType, string suggestedFileExtension) => Inner.CreatePrimaryStream(mimeType, suggestedFileExtension);

        public StreamInfo GetPrimaryStream() => _inner?.GetPrimaryStream();

        public StreamInfo CreateSecondaryStream(string relativeName, string mimeType, string suggestedFileExtension) => Inner.CreateSecondaryStream(relativeName, mimeType, suggestedFileExtension);

        public StreamInfo[] GetSecondaryStreams() => _inner?.GetSecondaryStreams() ?? Array.Empty<StreamInfo>();
    }
}
