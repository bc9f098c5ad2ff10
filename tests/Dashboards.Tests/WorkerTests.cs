using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.DashboardWorker.Services;
using Grapecity.Enterprise.Scheduler.Facade.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Dashboards.Tests
{
    /// <summary>
    /// A loopback dashboard viewer page whose dashboard has the given pages: it stands for the
    /// viewer's page and scripts, which are not in the tree (the plug-in's own dashboards/view
    /// renders Views/Viewer.cshtml, absent here, and only when licensed).
    /// </summary>
    public sealed class LoopbackServer : IAsyncDisposable
    {
        private readonly WebApplication _app;

        public ConcurrentQueue<string> ViewRequests { get; } = new ConcurrentQueue<string>();
        public string Url { get; }

        private const string ViewerPage = @"<!DOCTYPE html><html><body><script>
const colors = COLORS;
const pages = colors.map((color, i) => {
  let handlers = [];
  return {
    once(name, cb) { handlers.push(cb); },
    refresh() {
      document.body.style.background = color;
      document.body.textContent = 'page ' + (i + 1);
      const h = handlers; handlers = [];
      setTimeout(() => h.forEach(f => f()), 0);
    }
  };
});
let current = 0;
const dashboard = {
  pages,
  suspend() {}, resume() {},
  getCurrentPage() { return pages[current]; },
  showNextPage() { current++; }
};
window._viewerLiteAppInstance = { dashboard: { dashboard } };
</script></body></html>";

        public LoopbackServer(params string[] pageColors)
        {
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            _app = builder.Build();
            _app.MapGet("/dashboards/view/{id}", (HttpContext ctx, string id) =>
            {
                ViewRequests.Enqueue($"{id}{ctx.Request.QueryString} token={ctx.Request.Headers["Reference-Token"]}");
                return Results.Content(ViewerPage.Replace("COLORS", JsonConvert.SerializeObject(pageColors)), "text/html");
            });
            _app.StartAsync().GetAwaiter().GetResult();
            Url = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First() + "/";
        }

        public async ValueTask DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
        }
    }

    public class WorkerTests
    {
        private static readonly IConfiguration Settings = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["ChromeExecutablePath"] = "/usr/bin/chromium" })
            .Build();

        private static async Task<(TaskResponseMessage Response, byte[] Pdf)> Export(string portalUrl, Dictionary<string, string> settings)
        {
            using var runner = new DashboardWorkerTaskRunner(Settings, NullLogger<DashboardWorkerTaskRunner>.Instance)
            {
                Payload = new DashboardWorkerPayload { DocumentName = "Sales", PortalUrl = portalUrl, Token = "tk1", Settings = settings }
            };
            var task = JsonConvert.DeserializeObject<TaskSimpleRequestMessage>("{\"DocumentId\":\"dbd1\"}");
            var response = await runner.RunAsync(task, CancellationToken.None);
            if (!response.Succeeded)
            {
                return (response, null);
            }
            using var pdf = new MemoryStream();
            await runner.ResponseTo(pdf, CancellationToken.None);
            return (response, pdf.ToArray());
        }

        [Fact]
        public async Task Export_screenshots_every_dashboard_page_into_one_pdf()
        {
            await using var portal = new LoopbackServer("#d04040", "#4040d0");

            var (response, pdf) = await Export(portal.Url, new Dictionary<string, string>());

            Assert.True(response.Succeeded, string.Join(";", response.Errors?.Select(e => e.ErrorKey) ?? Array.Empty<string>()));
            Assert.Equal("Sales.pdf", response.Result["FileName"]);
            // The viewer is opened in its lite, static form with the caller's token.
            Assert.Equal("dbd1?lite=true&static=true token=tk1", Assert.Single(portal.ViewRequests));
            using var document = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import);
            Assert.Equal(2, document.PageCount);
            // A 1920x1080 screenshot at 96 dpi on a page of 1440x810 points.
            Assert.Equal(1440, document.Pages[0].Width.Point, 1);
            Assert.Equal(810, document.Pages[0].Height.Point, 1);
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(Encoding.ASCII.GetString(pdf), @"/Subtype\s*/Image").Count);
        }

        [Fact]
        public async Task Encrypt_setting_locks_the_pdf_and_an_unreachable_portal_fails_with_its_code()
        {
            await using var portal = new LoopbackServer("#40a040");

            var (_, pdf) = await Export(portal.Url, new Dictionary<string, string> { ["Encrypt"] = "true", ["OwnerPassword"] = "own", ["UserPassword"] = "usr" });

            Assert.ThrowsAny<Exception>(() => PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import));
            using (var document = PdfReader.Open(new MemoryStream(pdf), "usr", PdfDocumentOpenMode.Import))
            {
                Assert.Equal(1, document.PageCount);
            }

            var (failed, _) = await Export("http://127.0.0.1:1/", new Dictionary<string, string>());
            Assert.False(failed.Succeeded);
            Assert.Equal("executionErr_13004", Assert.Single(failed.Errors).ErrorKey);
        }
    }
}
