using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Drawing;
using Grapecity.Enterprise.ReportingWorker.Controllers;
using Grapecity.Enterprise.WorkerApp;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Workers.Tests
{
    public class ServerFontsTests
    {
        [Fact]
        public void Reports_whose_references_name_different_server_fonts_each_get_their_own_font()
        {
            var manager = new BelrovanFontsFactoryManager(new ConfigurationBuilder().Build(), new MemoryCache(new MemoryCacheOptions()), NullLogger.Instance);
            var server = new FontServer();
            List<DocumentReference> Refs(string docId) => new List<DocumentReference> { new DocumentReference { ResourceName = "server:///Brand", DocumentId = docId } };
            var font = new FontInfo("server-font-Brand", 10);

            var first = manager.MakeBelrovanFontsFactory(server, Refs("doc-a")).GetFonts(font).Single();
            var second = manager.MakeBelrovanFontsFactory(server, Refs("doc-b")).GetFonts(font).Single();

            Assert.Equal("doc-a", Encoding.ASCII.GetString(first.Data));
            Assert.Equal("doc-b", Encoding.ASCII.GetString(second.Data));
        }

        private class FontServer : IBackendServer
        {
            public Uri Url { get; } = new Uri("http://server.test/");

            // The font's bytes are the id it was asked for.
            public Task<HttpResponseMessage> Get(Uri uri)
            {
                var content = new ByteArrayContent(Encoding.ASCII.GetBytes(uri.OriginalString.Substring("/api/resources/fonts/".Length)));
                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("font/ttf");
                return Task.FromResult(new HttpResponseMessage { Content = content });
            }

            public Task<DocumentDescription> GetDocumentDescription(string documentId) => throw new NotSupportedException();

            public Task<HttpResponseMessage> ReadDocument(string documentId) => throw new NotSupportedException();

            public Task<HttpResponseMessage> GraphQl(string query) => throw new NotSupportedException();
        }
    }
}
