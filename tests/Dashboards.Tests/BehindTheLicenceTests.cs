using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Dashboards.Plugin;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using PdfSharp.Pdf.IO;
using Server.Tests;
using Xunit;

namespace Dashboards.Tests
{
    /// <summary>
    /// The MonetDB cluster and the viewer page beside the server program run in this process,
    /// unlicensed, with its PDF export of dashboards switched on.
    /// </summary>
    public sealed class InProcessStartedServer : StartedServer
    {
        public ServerInProcess InProcess { get; private set; }

        protected override async Task<ServerProcess> StartServerAsync(Dictionary<string, string> settings)
        {
            settings["dashboards:dashboardsViewerConfiguration:enablePdfExport"] = "true";
            InProcess = await ServerInProcess.StartAsync(settings);
            return InProcess.Server;
        }

        protected override Task StopServerAsync() => InProcess.DisposeAsync();
    }

    public class BehindTheLicenceTests : IClassFixture<InProcessStartedServer>
    {
        private readonly InProcessStartedServer _host;

        public BehindTheLicenceTests(InProcessStartedServer host) => _host = host;

        [Fact]
        public async Task A_dashboard_stored_behind_the_upload_licence_check_is_exported_to_pdf_through_the_worker()
        {
            // What the upload session (the plug-in's validation) and UploadController (the storage
            // add) do with a dashboard file once the licence count allows it; the plug-in as the
            // server loaded it (the licensed list leaves it out of an unlicensed server's).
            var services = _host.InProcess.Services;
            var plugin = services.GetRequiredService<PluginRepository>().Modules.Single(p => p.Key == DashboardPlugin.DASHBOARDS_PLUGIN_KEY);
            var content = Encoding.UTF8.GetBytes("{\"pages\":[]}");
            var validated = Assert.IsType<ValidationResult.ValidatedFile>(await plugin.ValidateDocumentAsync(
                services.GetRequiredService<IConfiguration>(), new ValidationContext("application/json", ".dbd"), new MemoryStream(content)));
            string id;
            using (var session = services.GetRequiredService<IStorageSessionFactory>().OpenSession(Users.LocalAdmin))
            {
                var attachmentId = session.UploadAttachment<Document>(plugin.UpdateFileContent(session, new MemoryStream(content), "dbd"));
                id = session.Add(new Document { Title = "Sales board", FileExt = "dbd", DocumentType = validated.DocumentType, ContentType = "application/json" }, attachmentId).Id;
                session.ApplyChanges();
            }

            var output = new StringBuilder();
            using var worker = await _host.StartWorkerAsync(output);
            try
            {
                // 070's export endpoint hands the job to the worker, which prints the viewer's page.
                var exported = JObject.Parse(await (await _host.ExportAsync(id)).Content.ReadAsStringAsync());
                Assert.True(exported["ResultUrl"] != null, exported + output.ToString());
                var result = await _host.Admin.GetAsync((string)exported["ResultUrl"]);
                Assert.Equal("application/pdf", result.Content.Headers.ContentType?.MediaType);
                using (var pdf = PdfReader.Open(new MemoryStream(await result.Content.ReadAsByteArrayAsync()), PdfDocumentOpenMode.Import))
                {
                    Assert.Equal(1, pdf.PageCount);
                }
                Assert.Contains(_host.Viewer.ViewRequests, r => r.StartsWith(id + "?token=tk1"));
            }
            finally
            {
                worker.Kill(true);
            }
        }
    }
}
