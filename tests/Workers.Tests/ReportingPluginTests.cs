using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Claims;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using CorrelationId;
using CorrelationId.DependencyInjection;
using Grapecity.Enterprise.Reporting.Plugin;
using Grapecity.Enterprise.Reporting.Plugin.Services;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage;
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Npgsql;
using Xunit;

namespace Workers.Tests
{
    public class ReportViewerHandler : AuthenticationHandler<AuthenticationSchemeOptions>
    {
        public ReportViewerHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
            : base(options, logger, encoder)
        {
        }

        protected override Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "admin"), new Claim(ClaimTypes.Role, "view-report") }, "Test");
            return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), "Test")));
        }
    }

    /// <summary>
    /// Services of the server program (096, not in the build) that the plug-in's actions take but
    /// these jobs do not call: every member gives its default.
    /// </summary>
    public class NotCalled<T> : DispatchProxy
    {
        public static T Create() => Create<T, NotCalled<T>>();

        protected override object Invoke(MethodInfo targetMethod, object[] args)
            => targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? Activator.CreateInstance(targetMethod.ReturnType) : null;
    }

    /// <summary>
    /// The server's worker job service as the plug-in uses it: the job is posted to the worker
    /// (here the loopback fake below) and its response is kept as the result.
    /// </summary>
    public class LoopbackWorkerJobService : IWorkerJobService
    {
        private readonly ConcurrentDictionary<string, HttpResponseMessage> _results = new ConcurrentDictionary<string, HttpResponseMessage>();
        public HttpClient Worker { get; set; }
        public ConcurrentQueue<WorkerJobDescription> Jobs { get; } = new ConcurrentQueue<WorkerJobDescription>();

        public async Task<WorkerJobResultRef> StartAndAwaitResultOnWorker(WorkerJobDescription jobDescription, CancellationToken cancellationToken, string overrideAuthHeader = null)
        {
            Jobs.Enqueue(jobDescription);
            var response = await Worker.PostAsync(jobDescription.Uri, new StringContent(jobDescription.Payload, Encoding.UTF8, jobDescription.ContentType), cancellationToken);
            var resultId = Guid.NewGuid().ToString("N");
            _results[resultId] = response;
            return new WorkerJobResultRef(resultId, response.IsSuccessStatusCode, response.StatusCode);
        }

        public Task ReadResultFromWorker(WorkerJobResultRef resultRef, Func<HttpResponseMessage, CancellationToken, Task> processResultFromWorker, CancellationToken cancellationToken, string overrideAuthHeader = null)
            => processResultFromWorker(_results[resultRef.ResultId], cancellationToken);

        public Uri GetResultUri(WorkerJobResultRef resultRef) => new Uri($"api/workers/results/{resultRef.ResultId}", UriKind.Relative);
        public Uri GetVerificationUri(WorkerJobResultRef resultRef) => new Uri($"api/workers/results/{resultRef.ResultId}/verify", UriKind.Relative);

        public Task RunOnWorker(WorkerJobDescription jobDescription, Func<HttpResponseMessage, CancellationToken, Task> processResultFromWorker, CancellationToken cancellationToken, string overrideAuthHeader = null) => throw new NotSupportedException();
        public Task VerifyResult(WorkerJobResultRef resultRef, Func<HttpResponseMessage, CancellationToken, Task> processValidationErrorFromWorker, CancellationToken cancellationToken, string overrideAuthHeader = null) => throw new NotSupportedException();
        public Task RunOnWorker(WorkerJobDescription jobDescription, Func<HttpResponseMessage, CancellationToken, Task> processResultFromWorker, bool doResultValidation, CancellationToken cancellationToken, string overrideAuthHeader = null) => throw new NotSupportedException();
        public bool FinishWorkerJob(WorkerJobResultRef resultRef, string message) => throw new NotSupportedException();
    }

    /// <summary>
    /// The reporting plug-in joined to a web host as the server joins it (PluginRepository,
    /// its collections as the "reports" data plug-in, its assembly as an MVC part) over a storage
    /// database of its own; the host also answers as a reporting worker at api/export.
    /// </summary>
    public sealed class ReportingPluginHost : IAsyncLifetime
    {
        private const string Admin = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres";
        private readonly string _database = "reporting_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private WebApplication _app;

        public HttpClient Client { get; private set; }
        public IServiceProvider Services => _app.Services;
        public LoopbackWorkerJobService Jobs { get; } = new LoopbackWorkerJobService();

        public async Task InitializeAsync()
        {
            var plugin = new ReportingPlugin();
            var repository = new PluginRepository { new PluginInfo(plugin) };
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            builder.Logging.ClearProviders();
            builder.Configuration["reports:reporting:cachingSettings"] =
                "{\"Enabled\":true,\"AllowUserToChangeExpiry\":true,\"AllowUserToChangeType\":false,\"Type\":\"Full\",\"Interval\":\"Week\",\"Value\":1}";
            var connectionString = new NpgsqlConnectionStringBuilder(Admin) { Database = _database }.ConnectionString;
            builder.Services.AddStorageServices(
                dataStore: (_, c) => c.UseDataStore(StorageEngineDatabaseType.Postgres, connectionString),
                dataPlugin: (_, c) =>
                {
                    c.AddPlugin(new StorageDataPluginConfigItem
                    {
                        PluginName = "server",
                        Version = 1,
                        DataModels = new[] { typeof(Document), typeof(DocumentReference), typeof(PluginSettingsGroupEntry) },
                    });
                    c.AddPlugin(new StorageDataPluginConfigItem { PluginName = plugin.Key, Version = plugin.DataModelVersion, DataModels = plugin.StorageCollections.ToArray() });
                },
                userProvider: (_, c) => c.SetUserProvider(_ => Users.LocalAdmin),
                executeSession: (_, c) => c.UseAlternativeReadPermission(Operations.Execute));
            builder.Services.AddAuthentication("Test").AddScheme<AuthenticationSchemeOptions, ReportViewerHandler>("Test", null);
            builder.Services.AddAuthorization();
            builder.Services.AddMemoryCache();
            builder.Services.AddDefaultCorrelationId();
            builder.Services.AddSingleton<IWorkerJobService>(Jobs);
            builder.Services.AddSingleton(typeof(IPluginMeta<ReportingPlugin>), NotCalled<IPluginMeta<ReportingPlugin>>.Create());
            builder.Services.AddSingleton(NotCalled<IAuditLogService>.Create());
            builder.Services.AddSingleton(NotCalled<ILocalStoreService>.Create());
            builder.Services.AddSingleton(NotCalled<IFennetixDistributedCacheService>.Create());
            builder.Services.AddSingleton(NotCalled<IDocumentDraftService>.Create());
            builder.Services.AddControllers()
                .ConfigureApplicationPartManager(apm => { apm.ApplicationParts.Clear(); apm.ApplicationParts.Add(new AssemblyPart(typeof(ReportingPlugin).Assembly)); });
            repository.ConfigureServices(builder.Services, builder.Configuration);
            _app = builder.Build();
            _app.UseCorrelationId();
            _app.UseAuthentication();
            _app.UseAuthorization();
            _app.MapControllers();
            // The worker's export endpoint: an unknown format fails as the worker reports
            // failures, any other gives a file.
            _app.MapPost("/api/export/{id}/{ext}", async (string id, string ext, HttpRequest request) =>
            {
                var payload = await new StreamReader(request.Body).ReadToEndAsync();
                if (ext == "xyz")
                {
                    return Results.Json(new { message = "Unknown rendering extension xyz", errorCode = "unknownRenderingExtension" }, statusCode: 400);
                }
                return Results.File(Encoding.UTF8.GetBytes(payload), "application/octet-stream", $"{id}.{ext}");
            });
            repository.Configure(_app);
            await _app.StartAsync();
            var address = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            Client = new HttpClient { BaseAddress = new Uri(address) };
            Jobs.Worker = new HttpClient { BaseAddress = new Uri(address) };
        }

        public string StoreReport(string title)
        {
            using var session = Services.GetRequiredService<IStorageSessionFactory>().OpenSession(Users.LocalAdmin);
            var attachmentId = session.UploadAttachment<Document>(new MemoryStream(Encoding.UTF8.GetBytes("<Report/>")));
            var document = session.Add(new Document { Title = title, DocumentType = "rdl", FileExt = ".rdlx", ContentType = "application/xml" }, attachmentId);
            session.ApplyChanges();
            return document.Id;
        }

        public async Task DisposeAsync()
        {
            Client?.Dispose();
            await _app.StopAsync();
            await _app.DisposeAsync();
            NpgsqlConnection.ClearAllPools();
            await using var admin = new NpgsqlConnection(Admin);
            await admin.OpenAsync();
            await new NpgsqlCommand($"drop database if exists {_database} with (force)", admin).ExecuteNonQueryAsync();
        }
    }

    public class ReportingPluginTests : IClassFixture<ReportingPluginHost>
    {
        private readonly ReportingPluginHost _host;

        public ReportingPluginTests(ReportingPluginHost host)
        {
            _host = host;
        }

        private static StringContent Json(string json) => new StringContent(json, Encoding.UTF8, "application/json");

        [Fact]
        public void Joined_plugin_seeds_its_collections()
        {
            var templates = _host.Services.GetRequiredService<IExportSettingTemplateService>().Get().ToList();
            Assert.NotEmpty(templates);
            Assert.All(templates, t => Assert.False(string.IsNullOrEmpty(t.ExportType)));
            var functions = _host.Services.GetRequiredService<IUserFunctionService>().Get().Select(f => f.Language.ToString()).OrderBy(l => l);
            Assert.Equal(new[] { "CSharp", "VisualBasic" }, functions);
        }

        [Fact]
        public async Task Export_is_handed_to_the_worker_and_a_worker_failure_comes_back_as_an_error()
        {
            var id = _host.StoreReport("Sales");
            var functions = _host.Services.GetRequiredService<IUserFunctionService>();
            var csharp = functions.Get().Single(f => f.Language == Grapecity.Enterprise.Reporting.Plugin.Collections.Language.CSharp);
            functions.Update(Grapecity.Enterprise.Reporting.Plugin.Collections.UserFunction.MakeUserFunction(
                csharp.Id, "public static class F { public static int Twice(int x) => 2 * x; }", csharp.Language));

            var response = await _host.Client.PostAsync($"api/reporting/export/{id}/pdf", Json("{\"Parameters\":{\"Region\":[\"East\"]}}"));
            var body = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, body);

            var job = _host.Jobs.Jobs.Last();
            Assert.Equal("rpt$render", job.WorkerRequirements);
            Assert.Equal($"/api/export/{id}/pdf", job.Uri);
            Assert.Equal("Sales", job.DocumentName);
            var payload = JsonDocument.Parse(job.Payload).RootElement;
            Assert.Equal("East", payload.GetProperty("Parameters").GetProperty("Region")[0].GetString());
            Assert.Contains("Twice", payload.GetProperty("UserFunctions").GetProperty("C_Sharp").GetString());
            var result = JsonDocument.Parse(body).RootElement.EnumerateObject().ToDictionary(p => p.Name.ToLowerInvariant(), p => p.Value.ToString());
            Assert.Contains(result.Values, v => v.StartsWith("api/workers/results/"));

            var failed = await _host.Client.PostAsync($"api/reporting/export/{id}/xyz", Json("{}"));
            Assert.Equal(HttpStatusCode.BadRequest, failed.StatusCode);
            Assert.Contains("Unknown rendering extension xyz", await failed.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task Resolve_answers_a_report_name_as_the_worker_reads_it()
        {
            var id = _host.StoreReport("Drill Target");

            var response = await _host.Client.GetAsync($"api/reporting/resolve/{WebUtility.UrlEncode("Drill Target.rdlx")}");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var doc = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
            Assert.Equal(id, doc.GetProperty("id").GetString());
            Assert.Equal(1, doc.GetProperty("revision").GetInt32());
            Assert.Equal("rdl", doc.GetProperty("documentType").GetString());

            Assert.Equal(HttpStatusCode.NotFound, (await _host.Client.GetAsync("api/reporting/resolve/nothing")).StatusCode);
        }

        [Fact]
        public async Task Caching_settings_are_saved_within_what_the_system_allows()
        {
            var id = _host.StoreReport("Cached");

            var defaults = JsonDocument.Parse(await _host.Client.GetStringAsync($"api/reporting/caching/settings/{id}")).RootElement;
            Assert.False(defaults.GetProperty("reportCacheEnabled").GetBoolean());
            Assert.Equal("Week", defaults.GetProperty("interval").GetString());

            // The system lets users change the expiry but not the type.
            var saved = await _host.Client.PostAsync($"api/reporting/caching/settings/{id}",
                Json("{\"ReportCacheEnabled\":true,\"Value\":3,\"Interval\":\"Day\",\"Type\":\"All\"}"));
            Assert.Equal(HttpStatusCode.OK, saved.StatusCode);

            var read = JsonDocument.Parse(await _host.Client.GetStringAsync($"api/reporting/caching/settings/{id}")).RootElement;
            Assert.True(read.GetProperty("reportCacheEnabled").GetBoolean());
            Assert.Equal(3, read.GetProperty("value").GetInt32());
            Assert.Equal("Day", read.GetProperty("interval").GetString());
            Assert.Equal("Full", read.GetProperty("type").GetString());
        }
    }
}
