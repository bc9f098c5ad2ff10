/*
 * Loads a report and its document description for a controller, keeping the raw report bytes in
 * the request's memory cache. Fetch builds a cache key from the id and the document revision and
 * fills the cache from FetchImpl on a miss. It then patches the stored bytes with the description
 * and hands them to the supplied reader. FetchImpl reads either a temporary document, packed as
 * JSON in the backend's auth store, or a regular document plus its description from the backend
 * server.
 */
using System.Text.Json;
using GrapeCity.ActiveReports.PageReportModel;
using Grapecity.Enterprise.WorkerApp;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using System.Threading.Tasks;
using System;
using System.IO;

namespace Grapecity.Enterprise.ReportingWorker.Controllers
{
    internal static class ReportDataFetcher
    {
        public static async Task<ReportData> Fetch(Controller controller, IBackendServer server, string reportId, Func<Stream, DocumentDescription, Report> reportReader)
        {
            ReportDataEntry? data = null;

            string cacheId;
            // An id without a dot is fetched right away, on every call, to learn its revision: id
            // "r1" at revision 5 becomes key "r1.5", so a new revision misses the cache. An id
            // with a dot is used as the key itself.
            if (!reportId.Contains('.'))
            {
                data = await FetchImpl(controller, server, reportId);
                cacheId = $"{reportId}.{data.Value.Description.DocumentRev}";
            }
            else
            {
                cacheId = reportId;
            }

            // The cache comes from the request's service provider, so IMemoryCache must be
            // registered there.
            var memoryCache = (IMemoryCache)controller.ControllerContext.HttpContext.RequestServices.GetService(typeof(IMemoryCache));

            ReportDataEntry reportDataEntry = await memoryCache.GetOrCreateAsync(
                cacheId, async entry =>
                {
                    // Entries unused for three minutes are evicted, and each hit restarts the
                    // window.
                    entry.SlidingExpiration = TimeSpan.FromMinutes(3);

                    // Reuses the bytes fetched above when present, which avoids a second backend
                    // call for the same key.
                    return data ?? await FetchImpl(controller, server, reportId);
                });

            // Only raw bytes are cached, so each call builds a fresh stream and report model from
            // them.
            using var reportStream = new MemoryStream(reportDataEntry.ReportData);
            return new ReportData(reportReader(reportStream.Patch(reportDataEntry.Description), reportDataEntry.Description), reportDataEntry.Description);
        }

        private static async Task<ReportDataEntry> FetchImpl(Controller controller, IBackendServer server, string reportId)
        {
            // does we have a local copy of report?
            if (Utils.TryParseTemporaryId(reportId, out string documentId))
            {
                using var response = await server.Get(new Uri("/api/store/auth/" + documentId, UriKind.Relative));

                using var stream = await response.Content.ReadAsStreamAsync();
                using JsonDocument document = await JsonSerializer.DeserializeAsync<JsonDocument>(stream);

                // The store document must hold both a Description and a Report property; if either
                // is missing, a format error is raised.
                if (!document.RootElement.TryGetProperty("Description", out var documentDescriptionElement))
                    throw new FileFormatException("Can't get report description from local store document (" + reportId + ")");

                if (!document.RootElement.TryGetProperty("Report", out var reportElement))
                    throw new FileFormatException("Can't get report string from local store document (" + reportId + ")");

                DocumentDescription description = JsonSerializer.Deserialize<DocumentDescription>(documentDescriptionElement);
                // The JSON serializer reads a byte array from a base64 string.
                byte[] report = JsonSerializer.Deserialize<byte[]>(reportElement);

                using var ms = new MemoryStream(report);
                return new ReportDataEntry(ms.ToArray(), description);
            }

            // Regular documents need a description first; a null one ends the fetch before the
            // content is read.
            var description2 = await server.GetDocumentDescription(reportId);
            if (description2 is null)
                throw new FetcherException("Document description not found ("+reportId+")");

            using var response2 = await server.ReadDocument(reportId);

            using var reportStream = await response2.Content.ReadAsStreamAsync();
            if (reportStream == null)
                throw new FetcherException("Document not found ("+reportId+")");
            
            using var ms2 = new MemoryStream();
            // Copies the whole response into memory so the bytes outlive the disposed response and
            // can be cached.
            reportStream.CopyTo(ms2);
            return new ReportDataEntry(ms2.ToArray(), description2);
        }

        /// <summary>
        /// Pairs the raw report bytes with their description; this is the value held in the cache.
        /// </summary>
        private struct ReportDataEntry
        {
            public ReportDataEntry(byte[] reportData, DocumentDescription description)
            {
                ReportData = reportData;
                Description = description;
            }

            public byte[] ReportData { get; }
            public DocumentDescription Description { get; }
        }
    }
}
