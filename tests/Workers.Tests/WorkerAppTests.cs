using System;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.WorkerApp;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Xunit;

namespace Workers.Tests
{
    public class WorkerAppTests
    {
        [Fact]
        public async Task Worker_keeps_retrying_while_the_server_is_unreachable()
        {
            int port;
            using (var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0)) { l.Start(); port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port; }
            var host = WebHost.CreateDefaultBuilder()
                .UseUrls("http://127.0.0.1:0")
                .UseSetting("Backend:ServerUrl", $"http://127.0.0.1:{port}")
                .ConfigureServices(s => s.AddWorkerAppServices())
                .Configure(app => { })
                .Build();
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(2));
            // No exception escapes: the worker keeps trying until it is told to stop.
            await host.RunWorker(new[] { "rpt$render" }, cts.Token);
        }

        [Fact]
        public void Ids_and_settings_parse_by_their_rules()
        {
            Assert.True(StorageDocumentId.TryParse("3f2a.12", out var id));
            Assert.Equal(("3f2a", (int?)12, "3f2a.12"), (id.DocId, id.Revision, (string)id));
            Assert.True(StorageDocumentId.TryParse("3f2a", out id));
            Assert.Null(id.Revision);
            Assert.False(StorageDocumentId.TryParse("3f2a.x", out _));
            Assert.False(StorageDocumentId.TryParse("", out _));

            Assert.True(Utils.TryParseTemporaryId("temp-abc", out var temp));
            Assert.Equal("abc", temp);
            Assert.False(Utils.TryParseTemporaryId("abc.1", out _));

            var settings = new NameValueCollection { ["Pagination"] = "True", ["DpiX"] = "96", ["Angle"] = "12.5", ["Kind"] = "friday", ["Bad"] = "x" };
            Assert.True(Utils.TryGetValue<bool>(settings, "Pagination", out var pagination) && pagination);
            Assert.True(Utils.TryGetValue<short>(settings, "DpiX", out var dpi) && dpi == 96);
            Assert.True(Utils.TryGetValue<float>(settings, "Angle", out var angle) && angle == 12.5f);
            Assert.True(Utils.TryGetValue<DayOfWeek>(settings, "Kind", out var day) && day == DayOfWeek.Friday);
            Assert.False(Utils.TryGetValue<int>(settings, "Bad", out _));
            Assert.False(Utils.TryGetValue<int>(settings, "Missing", out _));
        }
    }
}
