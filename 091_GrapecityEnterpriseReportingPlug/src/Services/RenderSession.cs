/*
 * Holds the state of one rendering session: its ids, owning report, status, page count, error
 * details and the ".rzip" file where output is stored. Instances are treated as snapshots, so a
 * status change builds a new object through UpdateStatus while the page-entry dictionary is passed
 * along by reference and shared by every snapshot. A document session uses a fresh GUID as both
 * its id and its document id. A view session belongs to an existing document and gets an id built
 * from the document id plus a process-wide counter.
 */
using Grapecity.Enterprise.Reporting.Plugin.Controllers;
using System;
using System.IO;
using System.Threading;
using System.Collections.Concurrent;

namespace Grapecity.Enterprise.Reporting.Plugin.Services
{
    public sealed class RenderSession
    {
        /// <summary>
        /// This counter is shared by every view session in the process and is only advanced through
        /// Interlocked.Increment. It starts at 1 and is incremented before use, so the first view
        /// id ends in "-2".
        /// </summary>
        private static long __viewSequence = 1;

        /// <summary>
        /// A new session starts with an empty page dictionary and no error or stack trace.
        /// </summary>
        private RenderSession(string viewId, string documentId, string reportId, DateTime lastRequest, int pageCount, RenderSessionStatus status, FileInfo storeFile, int? previewPages, bool isCached) :
            this(viewId, documentId, reportId, lastRequest, pageCount, status, storeFile, new ConcurrentDictionary<string, ZipFileEntry>(), null, null, previewPages, isCached)
        {
        }

        private RenderSession(string viewId, string documentId, string reportId, DateTime lastRequest, int pageCount, RenderSessionStatus status, FileInfo storeFile, ConcurrentDictionary<string, ZipFileEntry> pageInfos, string error, string stackTrace, int? previewPages, bool isCached)
        {
            Id = viewId;
            DocumentId = documentId;
            ReportId = reportId;
            LastRequest = lastRequest;
            PageCount = pageCount;
            Status = status;
            // A session is unusable without a backing file, so construction fails when none is
            // given.
            StoreFile = storeFile ?? throw new ArgumentNullException(nameof(storeFile));
            PageInfos = pageInfos;
            Error = error;
            StackTrace = stackTrace;
            PreviewPages = previewPages;
            IsCached = isCached;
        }


        public string Id { get; }

        public string DocumentId { get; }

        public string ReportId { get; }

        public DateTime LastRequest { get; }

        public int PageCount { get; }

        public RenderSessionStatus Status { get; }

        public int? PreviewPages { get; private set; }

        public bool IsCached { get; private set; }

        /// <summary>
        /// This dictionary is keyed by ZipFileEntry.FileName and is shared by all snapshots derived
        /// from the same session, so entries added through any one of them are visible through the
        /// rest.
        /// </summary>
        public ConcurrentDictionary<string, ZipFileEntry> PageInfos { get; set; }

        public FileInfo StoreFile { get; }

        public string Error { get; }

        public string StackTrace { get; }

        private static string GenerateViewId(string prefix)
        {
            // Example: with prefix "abc" and the counter at 4, the counter moves to 5 and the id
            // is "abc-5".
            var sequence = Interlocked.Increment(ref __viewSequence);
            return $"{prefix}-" + sequence;
        }

        internal static RenderSession CreateViewSession(string storeDirectoryPath, string documentSessionId, string reportId, int? previewPages = null, bool isCached = false)
        {
            var viewId = GenerateViewId(documentSessionId);
            var file = new FileInfo(Path.Combine(storeDirectoryPath, viewId + ".rzip"));
            return new RenderSession(viewId, documentSessionId, reportId, DateTime.UtcNow, 0, RenderSessionStatus.Starting, file, previewPages, isCached);
        }

        public static RenderSession CreateDocumentSession(string storeDirectoryPath, string reportId, int? previewPages = null, bool isCached = false)
        {
            var documentId = Guid.NewGuid().ToString();
            var viewId = documentId;
            // The file is named after the id, so each document session gets its own file in the
            // store directory.
            var file = new FileInfo(Path.Combine(storeDirectoryPath, documentId + ".rzip"));
            return new RenderSession(viewId, documentId, reportId, DateTime.UtcNow, 0, RenderSessionStatus.Starting, file, previewPages, isCached);
        }

        public RenderSession UpdateStatus(RenderSessionStatus status, int pageCount, string error = null, string stackTrace = null, bool isCached = false)
        {
            // Error and stack trace are kept from the previous snapshot when null is passed, so a
            // later plain status update does not erase a recorded failure. IsCached is not kept:
            // callers that omit it reset it to false. PreviewPages is always carried over.
            return new RenderSession(Id, DocumentId, ReportId, DateTime.UtcNow, pageCount, status, StoreFile, PageInfos, error ?? Error, stackTrace ?? StackTrace, PreviewPages, isCached);
        }

        public void AddPageInfo(ZipFileEntry entry)
        {
            // Adding an entry whose FileName is already present replaces the earlier entry.
            PageInfos[entry.FileName] = entry;
        }

        public ZipFileEntry GetFileInfo(string fileName)
        {
            if (!PageInfos.TryGetValue(fileName, out var entry))
            {
                return null;
            }

            return entry;
        }
    }
}
