using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Services.WorkerExecution;
using Grapecity.Enterprise.WorkerApp;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Server.Tests
{

    /// <summary>
    /// The service monitor (112) as a primary cluster node on loopback, run from a copy of its output
    /// folder with a Cyravex.conf of its own that names the server as its cluster client.
    /// </summary>
    public sealed class MonitorProcess : IDisposable
    {
        private readonly string _root;
        public Process Process { get; }
        public int Port { get; }

        private MonitorProcess(string root, Process process, int port)
        {
            _root = root;
            Process = process;
            Port = port;
        }

        public static async Task<MonitorProcess> StartAsync(int serverClusterPort, string serverSecret)
        {
            var source = typeof(MonitorProcess).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .Single(a => a.Key == "MonitorDirectory").Value;
            var root = Path.Combine(Path.GetTempPath(), "monitor_" + Guid.NewGuid().ToString("N"));
            var dir = Path.Combine(root, "Monitor");
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(dir, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            File.Delete(Path.Combine(dir, "conf", "nodes.json"));
            var port = ServerProcess.FreePort();
            File.WriteAllText(Path.Combine(dir, "conf", "Cyravex.conf"), $@"<?xml version=""1.0"" encoding=""utf-8""?>
<SystemConfig xmlns=""clr-namespace:ConfigMigration.Configuration.V60;assembly=ConfigMigration"">
  <Cluster><Host>127.0.0.1</Host><Port>{port}</Port><Role>primary</Role></Cluster>
  <Services>
    <Server>
      <Disabled>true</Disabled>
      <ServerCluster><Host>127.0.0.1</Host><Port>{serverClusterPort}</Port><Secret>{serverSecret}</Secret>
        <PrimaryNode><Host>127.0.0.1</Host><Port>{port}</Port></PrimaryNode></ServerCluster>
    </Server>
  </Services>
</SystemConfig>");
            var start = new ProcessStartInfo(Path.Combine(dir, OperatingSystem.IsWindows() ? "ServiceMonitor.exe" : "ServiceMonitor"))
            {
                WorkingDirectory = dir,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            var up = new TaskCompletionSource();
            var output = new ConcurrentQueue<string>();
            var process = Process.Start(start);
            process.OutputDataReceived += (_, e) =>
            {
                if (e.Data == null) return;
                output.Enqueue(e.Data);
                if (e.Data.Contains($"Cluster member akka.tcp://GrapecityCyravex@127.0.0.1:{port} is Up")) up.TrySetResult();
            };
            process.ErrorDataReceived += (_, e) => { if (e.Data != null) output.Enqueue(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            var monitor = new MonitorProcess(root, process, port);
            if (await Task.WhenAny(up.Task, Task.Delay(30000)) != up.Task)
            {
                monitor.Dispose();
                throw new InvalidOperationException("monitor did not come up:\n" + string.Join("\n", output.TakeLast(30)));
            }
            return monitor;
        }

        public void Dispose()
        {
            if (!Process.HasExited)
            {
                Process.Kill(true);
                Process.WaitForExit();
            }
            Directory.Delete(_root, true);
        }
    }

    public sealed class WorkerAndNotificationServer : IAsyncLifetime
    {
        public const string PortalUri = "http://portal.example.test";
        public SmtpSink Smtp { get; } = new SmtpSink();
        public MonitorProcess Monitor { get; private set; }
        public ServerProcess Server { get; private set; }
        public HttpClient Admin { get; private set; }

        public async Task InitializeAsync()
        {
            var clusterPort = ServerProcess.FreePort();
            var secret = Guid.NewGuid().ToString("N");
            Monitor = await MonitorProcess.StartAsync(clusterPort, secret);
            Server = await ServerProcess.StartAsync(new Dictionary<string, string>
            {
                ["Cluster:Host"] = "127.0.0.1",
                ["Cluster:Port"] = clusterPort.ToString(),
                ["Cluster:PrimaryNode:Host"] = "127.0.0.1",
                ["Cluster:PrimaryNode:Port"] = Monitor.Port.ToString(),
                ["Cluster:Secret"] = secret,
                ["server:smtp:ServerAddress"] = "127.0.0.1",
                ["server:smtp:ServerPort"] = Smtp.Port.ToString(),
                ["server:smtp:EnableSsl"] = "false",
                ["server:smtp:senderName"] = "Report Server",
                ["server:smtp:senderEmail"] = "noreply@example.test",
                ["portal:portal:portalUri"] = PortalUri,
            });
            Admin = await Server.AdminClientAsync();
        }

        public async Task DisposeAsync()
        {
            Admin?.Dispose();
            if (Server != null) await Server.DisposeAsync();
            Monitor?.Dispose();
            Smtp.Dispose();
        }
    }

    public class WorkerAndNotificationTests : IClassFixture<WorkerAndNotificationServer>
    {
        private readonly WorkerAndNotificationServer _fixture;
        private ServerProcess Server => _fixture.Server;
        private HttpClient Admin => _fixture.Admin;

        public WorkerAndNotificationTests(WorkerAndNotificationServer fixture) => _fixture = fixture;

        private static StringContent JsonBody(object value) =>
            new StringContent(JsonSerializer.Serialize(value), Encoding.UTF8, "application/json");

        private static async Task<JsonElement> ReadJson(HttpResponseMessage response)
        {
            var body = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode} {body}");
            return JsonDocument.Parse(body).RootElement;
        }

        [Fact]
        public async Task WorkerAppRegistersRunsAJobSeenInQueueStatsAndLeaves()
        {
            // a worker program of its own: WorkerApp's registration and one job endpoint
            var received = new ConcurrentQueue<(string Body, string Auth, string Culture)>();
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls($"http://127.0.0.1:{ServerProcess.FreePort()}");
            builder.Configuration.AddInMemoryCollection(new Dictionary<string, string> { ["Backend:ServerUrl"] = Server.Url, ["Server:DisplayName"] = "echo worker" });
            builder.Logging.ClearProviders();
            builder.Services.AddWorkerAppServices();
            await using var worker = builder.Build();
            worker.MapPost("/api/echo", async (HttpContext ctx) =>
            {
                var body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
                received.Enqueue((body, ctx.Request.Headers["Authorization"], ctx.Request.Query["culture"]));
                return Results.Text("echo " + body, "text/plain");
            });
            await worker.StartAsync();
            var workerUrl = new Uri(worker.Urls.Single() + "/");
            using var stop = new CancellationTokenSource();
            var registration = worker.Services.GetRequiredService<WorkerImpl>().RunAsync(workerUrl, new[] { "test$echo", "test$other" }, stop.Token);

            JsonElement listed = default;
            for (var i = 0; i < 50; i++)
            {
                var list = await Admin.GetAsync("api/workers/test$echo");
                if (list.IsSuccessStatusCode) { listed = await ReadJson(list); break; }
                await Task.Delay(100);
            }
            Assert.Equal(JsonValueKind.Array, listed.ValueKind);
            var entry = Assert.Single(listed.EnumerateArray());
            Assert.Equal(workerUrl.ToString(), entry.GetProperty("url").GetString());
            Assert.Equal("echo worker", entry.GetProperty("displayName").GetString());

            // the job goes to the worker with the caller's token and comes back through the server
            var job = await Admin.PostAsync("api/workerJob", JsonBody(new
            {
                Uri = "api/echo",
                WorkerRequirements = "test$echo",
                ContentType = "application/json",
                Payload = "{\"report\":\"r1\"}",
                Culture = "en-US",
            }));
            Assert.Equal("echo {\"report\":\"r1\"}", await job.Content.ReadAsStringAsync());
            var call = Assert.Single(received);
            Assert.Equal(Admin.DefaultRequestHeaders.Authorization.ToString(), call.Auth);
            Assert.Equal("en-US", call.Culture);

            var stats = await ReadJson(await Admin.GetAsync("api/queuestats"));
            var statWorker = Assert.Single(stats.GetProperty("workers").EnumerateArray(), w => w.GetProperty("url").GetString() == workerUrl.ToString());
            Assert.Equal(new[] { "test$echo", "test$other" }, statWorker.GetProperty("specializations").EnumerateArray().Select(s => s.GetString()).OrderBy(s => s));
            Assert.Equal(0, statWorker.GetProperty("tasksInProgress").GetInt32());

            // a result that is not (or no longer) held is the service's "Job not found"
            var result = await Server.Client.GetAsync("api/workerJob/no-such-job");
            Assert.Equal(HttpStatusCode.NotFound, result.StatusCode);
            Assert.Contains("Job not found", await result.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.NotFound, (await Server.Client.GetAsync("api/workerJob/no-such-job/verify")).StatusCode);

            // a registration without specializations is refused with the controller's message
            var bad = await Server.Client.PostAsync("api/workers", JsonBody(new { Url = "http://127.0.0.1:9/", DisplayName = "x" }));
            Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);
            Assert.Contains("Worker specializations are not specified", await bad.Content.ReadAsStringAsync());

            // on stop the worker leaves and is no longer found
            stop.Cancel();
            await registration;
            var gone = await Admin.GetAsync("api/workers/test$echo");
            Assert.Equal(HttpStatusCode.BadRequest, gone.StatusCode);
            Assert.Contains("not found", await gone.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task WorkerMonitorDropsAWorkerSilentForSixtySeconds()
        {
            var registry = new WorkerRegistry(new ConfigurationBuilder().Build(), NullLogger<WorkerRegistry>.Instance);
            var silent = WorkerInfo.New(new Uri("http://127.0.0.1:1/"), new[] { "a" }, "silent");
            var alive = WorkerInfo.New(new Uri("http://127.0.0.1:2/"), new[] { "a" }, "alive");
            // the worker last checked in 61 s ago (the time is kept as ticks)
            typeof(WorkerInfo).GetField("_lastSeen", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(silent, DateTime.UtcNow.AddSeconds(-61).Ticks);
            registry.Register(silent);
            registry.Register(alive);

            using var cts = new CancellationTokenSource();
            _ = WorkerInitExt.StartWorkersMonitor(NullLoggerFactory.Instance, registry, cts.Token);
            for (var i = 0; i < 50 && registry.GetWorkers().Length > 1; i++) await Task.Delay(100);
            cts.Cancel();

            Assert.Equal("alive", Assert.Single(registry.GetWorkers()).DisplayName);
        }

        [Fact]
        public async Task EmailNotificationReachesTheSmtpServerAndABadAddressIsReported()
        {
            var channels = await ReadJson(await Admin.GetAsync("api/notification/channels"));
            Assert.True(channels.GetProperty("success").GetBoolean());
            Assert.Contains("Email", channels.GetProperty("result").GetProperty("channels").EnumerateArray().Select(c => c.GetString()));

            var contacts = await ReadJson(await Admin.GetAsync("api/notification/contacts/Email"));
            Assert.True(contacts.GetProperty("success").GetBoolean());
            Assert.Equal(0, contacts.GetProperty("result").GetProperty("users").GetArrayLength());
            // a channel that is not configured (Slack without a token) has no contacts
            var slack = await ReadJson(await Admin.GetAsync("api/notification/contacts/Slack"));
            Assert.False(slack.GetProperty("success").GetBoolean());

            var sent = await ReadJson(await Admin.PostAsync("api/notification/send", JsonBody(new[]
            {
                new { Subject = "Weekly figures", Channel = "Email", Content = "Sales are up.", Contacts = new[] { new { Address = "bob@example.test", DisplayName = "Bob" } } },
            })));
            Assert.True(sent.GetProperty("success").GetBoolean(), sent.ToString());
            Assert.True(_fixture.Smtp.Messages.TryTake(out var mail, TimeSpan.FromSeconds(10)));
            Assert.Contains("Subject: Weekly figures", mail);
            Assert.Contains("To: \"Bob\" <bob@example.test>", mail);
            Assert.Contains("From: \"Report Server\" <noreply@example.test>", mail);
            Assert.Contains("Sales are up.", mail);

            var failed = await ReadJson(await Admin.PostAsync("api/notification/send", JsonBody(new[]
            {
                new { Subject = "x", Channel = "Email", Content = "x", Contacts = new[] { new { Address = "not an address", DisplayName = "Nobody" } } },
            })));
            Assert.False(failed.GetProperty("success").GetBoolean());
            var error = Assert.Single(failed.GetProperty("context").EnumerateArray());
            Assert.Equal("Error_Notification_Email", error.GetProperty("errorCode").GetString());
            Assert.StartsWith("Send Notification Error. ", error.GetProperty("errorMessage").GetString());
        }

        [Fact]
        public async Task ConfigThemesAndAnUploadedCustomThemesCssAreServed()
        {
            var endPoints = await ReadJson(await Server.Client.GetAsync("api/Config/EndPoints"));
            var urls = endPoints.EnumerateArray().Select(e => e.GetProperty("url").GetString()).ToList();
            Assert.Contains("/api/workerJob", urls);
            Assert.Contains("/api/integration/sso", urls);
            var portal = await ReadJson(await Server.Client.GetAsync("api/Config/Portal"));
            Assert.Equal(WorkerAndNotificationServer.PortalUri, portal.GetProperty("portalUri").GetString());
            var themes = await ReadJson(await Admin.GetAsync("api/theme"));
            Assert.Equal("0", themes.GetProperty("Default").GetString());

            // a custom theme package: manifest plus one stylesheet
            var package = new MemoryStream();
            using (var zip = new ZipArchive(package, ZipArchiveMode.Create, true))
            {
                using (var w = new StreamWriter(zip.CreateEntry("manifest.txt").Open()))
                    w.Write("{\"Name\":\"ocean\",\"Version\":\"1.0.0.0\",\"Edition\":\"CN\",\"ThemeVariables\":{\"dark_theme\":true}}");
                using (var w = new StreamWriter(zip.CreateEntry("portal.css").Open()))
                    w.Write("body{color:teal}");
            }
            var content = new ByteArrayContent(package.ToArray());
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
            var upload = await ReadJson(await Admin.PostAsync("admin/api/CustomTheme/upload", content));
            Assert.True(upload.GetProperty("success").GetBoolean(), upload.ToString());
            var submit = await ReadJson(await Admin.GetAsync($"admin/api/CustomTheme/submit/Ocean/{upload.GetProperty("sessionId").GetString()}"));
            Assert.True(submit.GetProperty("success").GetBoolean(), submit.ToString());

            var css = await Server.Client.GetAsync("api/ThemeFiles/portal.css?theme=Ocean");
            Assert.Equal(HttpStatusCode.OK, css.StatusCode);
            Assert.Equal("text/css", css.Content.Headers.ContentType.MediaType);
            Assert.Equal("body{color:teal}", await css.Content.ReadAsStringAsync());
            var custom = Assert.Single((await ReadJson(await Server.Client.GetAsync("api/Config/CustomThemes"))).EnumerateArray());
            Assert.Equal("Ocean", custom.GetProperty("displayName").GetString());
            Assert.True(custom.GetProperty("themeVariables").GetProperty("dark_theme").GetBoolean());

            // a stylesheet the theme lacks, and one of an unknown plug-in, are not found
            var missing = await Server.Client.GetAsync("api/ThemeFiles/other.css?theme=Ocean");
            Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
            Assert.Equal("plugin", await missing.Content.ReadAsStringAsync());
            var assets = await ReadJson(await Server.Client.GetAsync("api/PluginAssets"));
            Assert.Equal(JsonValueKind.Array, assets.ValueKind);
            var noPlugin = await Server.Client.GetAsync("api/PluginAssets/nope-1.0.0.0/app.js");
            Assert.Equal(HttpStatusCode.NotFound, noPlugin.StatusCode);
            Assert.Equal("\"plugin\"", await noPlugin.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task ThumbnailIsServedAsResourceOfItsModuleOnly()
        {
            var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
            var form = new MultipartFormDataContent();
            var file = new ByteArrayContent(png);
            file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/png");
            form.Add(file, "Files", "pixel.png");
            var upload = await ReadJson(await Admin.PostAsync("api/upload", form));
            var documentId = upload.GetProperty("uploadResult").GetProperty("pixel").GetProperty("id").GetString();

            var thumbForm = new MultipartFormDataContent();
            var thumb = new ByteArrayContent(png);
            thumb.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/png");
            thumbForm.Add(thumb, "file", "thumb.png");
            var thumbnail = await ReadJson(await Admin.PutAsync($"api/Documents/thumbnail/upload/{documentId}", thumbForm));
            var url = thumbnail.GetProperty("url").GetString();
            Assert.StartsWith("api/resource/thumbnail/", url);

            var resource = await Admin.GetAsync(url);
            Assert.Equal(HttpStatusCode.OK, resource.StatusCode);
            Assert.Equal(png, await resource.Content.ReadAsByteArrayAsync());
            var resourceId = url.Split('/').Last();
            var listed = await ReadJson(await Admin.GetAsync("api/resource/resources"));
            Assert.Contains(listed.EnumerateArray(), r => r.GetProperty("resourceId").GetString() == resourceId && r.GetProperty("module").GetString() == "thumbnail");

            var otherModule = await Admin.GetAsync($"api/resource/dashboard/{resourceId}");
            Assert.Equal(HttpStatusCode.NotFound, otherModule.StatusCode);
        }

        [Fact]
        public async Task TokenUrlCheckerPortalInitDataAndGoogleAuthorizationAnswer()
        {
            // the long-lived token is handed back only with the shared key
            var request = new HttpRequestMessage(HttpMethod.Get, "api/token/longlivedaccesstoken");
            request.Headers.Add("Integration-Token-From-Cookie", "cookie-token");
            Assert.Equal("", await (await Admin.SendAsync(request)).Content.ReadAsStringAsync());
            request = new HttpRequestMessage(HttpMethod.Get, "api/token/longlivedaccesstoken");
            request.Headers.Add("Public-Key", "PUBLIC_KEY_PLACEHOLDER");
            request.Headers.Add("Integration-Token-From-Cookie", "cookie-token");
            Assert.Equal("cookie-token", await (await Admin.SendAsync(request)).Content.ReadAsStringAsync());

            Assert.Equal("valid", await Admin.GetStringAsync("api/urlchecker?portal=document-portal&path=/Integration/create"));
            Assert.Equal("invalid", await Admin.GetStringAsync("api/urlchecker?portal=document-portal&path=/categories/no-such-tag/documents"));
            Assert.Equal("invalid", await Admin.GetStringAsync("api/urlchecker?portal=unknown-portal&path=/create"));
            Assert.Equal(HttpStatusCode.Unauthorized, (await Server.Client.GetAsync("api/urlchecker?portal=document-portal&path=/create")).StatusCode);

            var init = await ReadJson(await Server.Client.GetAsync("api/portalinitdata"));
            Assert.Equal(WorkerAndNotificationServer.PortalUri, init.GetProperty("portalSettings").GetProperty("portalUri").GetString());

            // Google: register a client, get the consent URL built for it, nothing answered yet
            var registered = await ReadJson(await Admin.GetAsync("google/auth/register?ClientID=client-1&ClientSecret=secret-1"));
            Assert.True(registered.GetProperty("result").GetBoolean(), registered.ToString());
            var session = registered.GetProperty("session").GetString();
            var consent = await ReadJson(await Admin.GetAsync($"google/auth/{session}"));
            Assert.True(consent.GetProperty("result").GetBoolean(), consent.ToString());
            var consentUrl = consent.GetProperty("request").GetString();
            Assert.Contains("client_id=client-1", consentUrl);
            Assert.Contains("redirect_uri=" + Uri.EscapeDataString(WorkerAndNotificationServer.PortalUri + "/google/auth/callback"), consentUrl);
            Assert.Equal(0, (await ReadJson(await Admin.GetAsync($"google/auth/state/{session}"))).GetProperty("state").GetInt32());
            var noSecret = await Admin.GetAsync("google/auth/register?ClientID=client-1");
            Assert.Equal(HttpStatusCode.NotFound, noSecret.StatusCode);
            Assert.Equal("ClientSecret", await noSecret.Content.ReadAsStringAsync());
        }
        [Fact]
        public async Task NodeApiReachesTheServiceMonitorOverAkka()
        {
            var nodes = await ReadJson(await Admin.GetAsync("api/node/list"));
            Assert.True(nodes.GetProperty("success").GetBoolean(), nodes.ToString());
            var primary = Assert.Single(nodes.GetProperty("data").EnumerateArray(), n => n.GetProperty("role").GetString() == "primary");
            Assert.Equal(_fixture.Monitor.Port.ToString(), primary.GetProperty("port").GetString());
            Assert.Equal("Up", primary.GetProperty("status").GetString());
            Assert.Single(nodes.GetProperty("data").EnumerateArray(), n => n.GetProperty("role").GetString() == "client");
            var id = primary.GetProperty("id").GetString();

            var services = await ReadJson(await Admin.GetAsync($"api/node/{id}/installed/services"));
            var server = Assert.Single(services.GetProperty("data").EnumerateArray());
            Assert.Equal("Server", server.GetProperty("name").GetString());
            Assert.True(server.GetProperty("disabled").GetBoolean());
            var config = await ReadJson(await Admin.GetAsync($"api/node/{id}/config"));
            Assert.True(config.GetProperty("data").TryGetProperty("GlobalSettings:IdentityServerUrl", out _), config.ToString());
            var stop = await ReadJson(await Admin.GetAsync($"api/node/{id}/stop/Server"));
            Assert.True(stop.GetProperty("data").GetBoolean(), stop.ToString());
            var metrics = await ReadJson(await Admin.GetAsync($"api/node/metrics?nodeId={id}"));
            Assert.True(metrics.GetProperty("data").TryGetProperty(id, out _), metrics.ToString());

            // an unknown node: the monitor's own error code comes back
            var unknown = await ReadJson(await Admin.GetAsync("api/node/no-such-node/info"));
            Assert.Equal("Entity_Is_Not_Found", Assert.Single(unknown.GetProperty("errors").EnumerateArray()).GetProperty("errorCode").GetString());
        }
    }

    public class NotificationCenterTests
    {
        private static readonly Assembly ServerAssembly = typeof(WorkerRegistry).Assembly;

        [Fact]
        public void EmailBodyWithLinkedResourcesKeepsTheirContentIds()
        {
            var factory = (Grapecity.Enterprise.Server.Services.NotificationCenter.INotificationChannelProviderFactory)Activator.CreateInstance(
                ServerAssembly.GetType("Grapecity.Enterprise.Server.Services.NotificationCenter.DefaultNotificationChannelProviderFactory", true),
                new ServiceCollection().AddLogging().BuildServiceProvider());
            using var store = factory.CreateTempStore("test", null);
            using var logo = new MemoryStream(new byte[] { 1, 2, 3 });
            using var message = (Grapecity.Enterprise.Server.Model.EmailMessage)factory.GetChannel("Email", store: store).GetMessageBuilder()
                .SetBodyWithLinkedResources("<img src=\"cid:logo\">", new[] { ((Stream)logo, "logo") }).Build();

            var view = Assert.Single(message.ToMailMessage().AlternateViews);
            Assert.Equal("logo", Assert.Single(view.LinkedResources).ContentId);
        }

        [Fact]
        public void EmailBodyWithAnInlineImageAfterAnAttributeWithAColonKeepsItsType()
        {
            var factory = (Grapecity.Enterprise.Server.Services.NotificationCenter.INotificationChannelProviderFactory)Activator.CreateInstance(
                ServerAssembly.GetType("Grapecity.Enterprise.Server.Services.NotificationCenter.DefaultNotificationChannelProviderFactory", true),
                new ServiceCollection().AddLogging().BuildServiceProvider());
            using var store = factory.CreateTempStore("test", null);
            using var message = (Grapecity.Enterprise.Server.Model.EmailMessage)factory.GetChannel("Email", store: store).GetMessageBuilder()
                .SetBodyWithLinkedResources("<img style=\"width:10px\" src=\"data:image/png;base64,AQID\">", null).Build();

            var view = Assert.Single(message.ToMailMessage().AlternateViews);
            Assert.Equal("image/png", Assert.Single(view.LinkedResources).ContentType.MediaType);
        }

        [Fact]
        public async Task UnsubscribeWhileNewEventNamesAreSubscribedDoesNotThrow()
        {
            // the server's in-process center, the one in its Services folder and the identity service's
            Grapecity.Enterprise.Server.Services.INotifyCenter Center(string type, object logger) =>
                (Grapecity.Enterprise.Server.Services.INotifyCenter)Activator.CreateInstance(ServerAssembly.GetType(type, true), new[] { logger });
            var server = Center("Grapecity.Enterprise.Server.ServiceExtensionsForNotifyCenter+NotifyCenter", NullLogger<Grapecity.Enterprise.Server.Services.INotifyCenter>.Instance);
            var services = Center("Grapecity.Enterprise.Server.Services.NotifyCenter", null);
            var identity = new GrapeCity.Enterprise.Identity.Services.IdentityNotifyCenter(NullLogger<GrapeCity.Enterprise.Identity.Services.IdentityNotifyCenter>.Instance);
            var centers = new (Func<string, Action<object>, string> Subscribe, Action<string> Unsubscribe)[]
            {
                (server.Subscribe, server.Unsubscribe), (services.Subscribe, services.Unsubscribe), (identity.Subscribe, identity.Unsubscribe),
            };
            foreach (var (subscribe, unsubscribe) in centers)
            {
                var subscribing = Task.Run(() => { for (var i = 0; i < 20000; i++) subscribe("event" + i, null); });
                while (!subscribing.IsCompleted) unsubscribe("unknown");
                await subscribing;
            }
        }
    }
}
