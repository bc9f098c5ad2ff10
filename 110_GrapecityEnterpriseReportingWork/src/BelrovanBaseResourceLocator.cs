/*
 * Resolves report resources stored on the backend server for derived locators. A name is matched
 * case-insensitively against a reference list; on a miss it is URL-encoded and sent to the
 * server's resolve endpoint, whose JSON reply becomes a reference, and any failure there yields
 * null so callers can fall back. GetResourceAsync then reads the referenced document's content as
 * a stream.
 */
using Grapecity.Enterprise.WorkerApp;
using DocumentReference = Grapecity.Enterprise.WorkerApp.DocumentReference;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.ActiveReports;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.ReportingWorker
{
    public abstract class BelrovanBaseResourceLocator : ResourceLocator
    {
        /// <summary>
        /// Also the URI scheme that derived GetResource methods use to tell server objects from
        /// other absolute URIs.
        /// </summary>
        protected const string Schema = "server";
        protected readonly IBackendServer _server;

        public BelrovanBaseResourceLocator(IBackendServer server)
        {
            _server = server ?? throw new ArgumentNullException(Schema);
        }

        /// <summary>
        /// Returns the stored document's body stream paired with the caller's URI, which derived
        /// locators take from the reference's ContentUrl.
        /// </summary>
        protected async Task<Resource> GetResourceAsync(StorageDocumentId documentId, Uri uri)
        {
            Stream stream;

            HttpResponseMessage response = await _server.ReadDocument(documentId);
            stream = await response.Content.ReadAsStreamAsync();
            return new Resource(stream, uri);
        }

        protected DocumentReference FindDocumentReference(List<DocumentReference> references, string resourceName)
        {
            // A local match wins, and the server is asked only on a miss; WebUtility.UrlEncode
            // turns 'Sales Report' into 'Sales+Report' before it is appended to the resolve path.
            return references.Find(r => string.Equals(r.ResourceName, resourceName, StringComparison.InvariantCultureIgnoreCase)) ?? ResolveDocId(WebUtility.UrlEncode(resourceName));
        }

        private DocumentReference ResolveDocId(string targetName)
        {
            // Each task is waited on, so this runs synchronously; any exception, such as a failed
            // request or a body that is not JSON, lands in the catch and yields null.
            try
            {
                Task<HttpResponseMessage> task = _server.Get(new Uri("/api/reporting/resolve/" + targetName, UriKind.Relative));
                task.Wait();
                using (var response = task.Result)
                {
                    using (var streamTask = response.Content.ReadAsStreamAsync())
                    {
                        streamTask.Wait();
                        using JsonDocument doc = JsonSerializer.Deserialize<JsonDocument>(streamTask.Result);

                        string docId = null;
                        JsonElement idElement;
                        if (doc.RootElement.TryGetProperty("id", out idElement))
                        {
                            docId = idElement.GetString();
                        }
                        // Revision defaults to 1 when the reply omits it; a missing id or
                        // documentType stays null, and ContentUrl is never set here.
                        int docRev = 1;
                        JsonElement revElement;
                        if (doc.RootElement.TryGetProperty("revision", out revElement))
                        {
                            docRev = revElement.GetInt32();
                        }
                        string resourceDocType = null;
                        JsonElement typeElement;
                        if (doc.RootElement.TryGetProperty("documentType", out typeElement))
                        {
                            resourceDocType = typeElement.GetString();
                        }
                        return new DocumentReference()
                        {
                            DocumentId = docId, DocumentRev = docRev, ResourceDocType = resourceDocType
                        };
                    }
                }
            }
            catch (Exception)
            {
                // just continue
            }

            // Null sends GetResource to the default locator and makes Fork throw.
            return null;
        }
    }
}
