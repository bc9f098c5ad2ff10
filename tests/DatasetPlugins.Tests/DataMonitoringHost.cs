using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading;
using System.Threading.Tasks;
using CorrelationId;
using CorrelationId.DependencyInjection;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Server.DataMonitoring;
using GrapeCity.Enterprise.Storage;
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Schedule;
using Grapecity.Enterprise.Server.Model;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Services.Message;
using Grapecity.Enterprise.Server.Services.NotificationCenter;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Npgsql;
using Xunit;

namespace DatasetPlugins.Tests
{
    /// <summary>
    /// Signs every request in as a user who may create and view data monitorings.
    /// </summary>
    public class MonitorUserHandler : AuthenticationHandler<AuthenticationSchemeOptions>
    {
        public MonitorUserHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
            : base(options, logger, encoder)
        {
        }

        protected override Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            var identity = new ClaimsIdentity(new[]
            {
                new Claim(ClaimTypes.Name, "watcher"),
                new Claim(ClaimTypes.Role, "create-data-monitoring"),
                new Claim(ClaimTypes.Role, "view-data-monitoring"),
            }, "Test");
            return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), "Test")));
        }
    }

    /// <summary>The server's services the plug-in asks for and the server hands in.</summary>
    public class HostServices : ILicenseService, IHttpLoopback2, IAuditLogService
    {
        public bool DocumentsExceedLicensedCount(string pluginKey) => false;
        public int GetLicensedDocumentsCount(string pluginKey) => int.MaxValue;
        public int GetLicensedDocumentsLeft(string pluginKey) => int.MaxValue;
        public PluginLicenseInfo GetLicenseStatus(string pluginKey) => null;
        public bool HasLicense(string pluginKey) => true;
        public LicensedPluginEnum GetLicensedPlugins() => default;
        public LicenseCombinationStatus GetTotalLicenseStatus() => default;

        public Uri LoopbackUri => new Uri("http://127.0.0.1/");
        public Task<HttpResponseMessage> SendAsync(HttpRequestMessage httpRequestMessage, HttpCompletionOption completion = HttpCompletionOption.ResponseContentRead, bool passAuthToken = true)
            => throw new NotSupportedException();

        public readonly ConcurrentQueue<RequestInfo> AuditLog = new();
        public void AddRequestLog(RequestInfo requestInfo, ClaimsPrincipal userInfo) => AuditLog.Enqueue(requestInfo);
        public void UpdateRequestLog(RequestInfo requestInfo, ClaimsPrincipal userInfo) { }
        public void AddSemanticAttributeLog(SemanticAttributeInfo semanticAttributeInfo) { }
        public void AddServiceLog(ServiceInfo serviceInfo) { }
    }

    /// <summary>
    /// The server's notification channels reduced to one e-mail channel that keeps what it sends.
    /// </summary>
    public class RecordingChannels : INotificationChannelProviderFactory, INotificationChannelProvider
    {
        public readonly ConcurrentQueue<(string Subject, string Body, string[] To)> Sent = new();

        public IReadOnlyList<string> GetChannelNames(Predicate<INotificationChannelProvider> predicate = null, IEnumerable<Claim> userClaims = null)
            => predicate == null || predicate(this) ? new[] { Name } : Array.Empty<string>();
        public INotificationChannelProvider GetChannel(string name, IEnumerable<Claim> userClaims = null, INotificationChannelSettingStore store = null) => this;
        public INotificationChannelSettingStore GetStore(string channelName, IEnumerable<Claim> userClaims = null) => null;
        public ITempNotificationChannelSettingStore CreateTempStore(string validKey, Dictionary<string, string> values) => null;

        public string Name => "Email";
        public string StoreName => "Email";
        public bool Enabled => true;
        public ChannelType ChannelType => EmailChannel.Instance;
        public IReadOnlyList<NotificationChannelSetting> GetSettings() => Array.Empty<NotificationChannelSetting>();
        public Task<ChannelContacts> GetContactsAsync(CancellationToken cancellationToken = default) => Task.FromResult(new ChannelContacts());
        public IMessageBuilder GetMessageBuilder() => new Builder();

        public Task SendNotificationAsync(IMessage message, CancellationToken cancellationToken = default)
        {
            Sent.Enqueue((message.Subject, message.Body, message.Recipients.Select(r => r.Address).ToArray()));
            return Task.CompletedTask;
        }

        private class Builder : IMessageBuilder, IMessage
        {
            public string Subject { get; private set; }
            public string Body { get; private set; }
            public IMessageAddress Sender => null;
            public IEnumerable<IMessageAddress> Recipients { get; private set; }
            public IEnumerable<IMessageAttachment> Attachments => Array.Empty<IMessageAttachment>();
            public IMessageBuilder SetReplyTo(string replyTo) => this;
            public IMessageBuilder SetRecipients(IEnumerable<IMessageAddress> recipients) { Recipients = recipients.ToList(); return this; }
            public IMessageBuilder SetSubject(string subject) { Subject = subject; return this; }
            public IMessageBuilder SetBody(string body) { Body = body; return this; }
            public IMessageBuilder SetBodyWithLinkedResources(string body, IEnumerable<(Stream ContentStream, string Name)> linkedResources) => SetBody(body);
            public IMessageBuilder SetIsBodyHtml(bool isBodyHtml) => this;
            public IMessageBuilder SetAttachment(Stream contentStream, string name = null, string mediaType = null) => this;
            public IMessageBuilder SetUrl(string url, bool allowAnonymous, Uri portalUri) => this;
            public IMessageBuilder SetCustomProperty(string name, params object[] values) => this;
            public IMessage Build() => this;
            public void Dispose() { }
        }
    }

    /// <summary>
    /// Cached-dataset analysis as the dataset plug-in offers it, answered here from a table of the
    /// test database: the one measure is the sum of the "amount" column of the dataset's rows.
    /// </summary>
    public class SumAnalyzer : ICOTAnalyzerFactory, ICOTAnalyzer, IAnalysisResult, IAnalysisResultData
    {
        private readonly string _connectionString;
        private object _sum;

        public SumAnalyzer(string connectionString) => _connectionString = connectionString;

        public ICOTAnalyzer Create(IEnumerable<Claim> claims) => this;

        public async Task<IAnalysisResult> Analyze(string dashboardId, string docId, AggregationModel queryModel, IReadOnlyDictionary<string, object> config = null)
        {
            await using var connection = new NpgsqlConnection(_connectionString);
            await connection.OpenAsync();
            var command = new NpgsqlCommand("select sum(amount) from sales where dataset = @dataset", connection);
            command.Parameters.AddWithValue("dataset", docId);
            _sum = await command.ExecuteScalarAsync();
            return this;
        }

        public long MaxQueryDataRows => 1;
        public Task<IReadOnlyList<ICOTEntryMeta>> ListEntries() => Task.FromResult<IReadOnlyList<ICOTEntryMeta>>(Array.Empty<ICOTEntryMeta>());
        public Task<ICOTEntryMeta> GetEntryMeta(string datasetDocumentId) => Task.FromResult<ICOTEntryMeta>(null);
        public IReadOnlyList<string> GetModelIdList() => new[] { "m1" };
        public IAnalysisResultData GetResultData(string modelId) => this;
        public int GetRowCount(string modelId) => 1;
        public int ColumnCount => 1;
        public IReadOnlyList<object> GetColumnData(int columnIndex) => new[] { _sum };
    }

    /// <summary>
    /// The plug-in joined to a web host as the server joins it (PluginRepository's ConfigureServices
    /// and Configure, its assembly as an MVC part, its storage collections in a storage database of
    /// its own in the local PostgreSQL), with the scheduler running in the process.
    /// </summary>
    public sealed class DataMonitoringHost : IAsyncLifetime
    {
        private const string Admin = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres";
        private readonly string _database = "datamonitoring_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private readonly CancellationTokenSource _stop = new();
        private WebApplication _app;

        public HttpClient Client { get; private set; }
        public IStorageSessionFactory Sessions { get; private set; }
        public IServiceProvider Services => _app.Services;
        public HostServices Server { get; } = new();
        public RecordingChannels Channels { get; } = new();
        public string ConnectionString { get; private set; }

        public async Task InitializeAsync()
        {
            ConnectionString = new NpgsqlConnectionStringBuilder(Admin) { Database = _database }.ConnectionString;

            var plugin = new DataMonitoringPlugin();
            var repository = new PluginRepository { new PluginInfo(plugin) };
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseTestServer();
            builder.Logging.ClearProviders();
            builder.Configuration.AddInMemoryCollection(new Dictionary<string, string>
            {
                ["ProductEdition"] = "en",
                ["portal:portal:portalUri"] = "http://127.0.0.1:51980/",
                ["ScheduleConfig:Mode"] = "InProcess",
                ["ScheduleConfig:HostName"] = "127.0.0.1",
                ["ScheduleConfig:Port"] = "52193",
                ["ScheduleConfig:LogLevel"] = "WARNING",
            });
            builder.Services.AddStorageServices(
                dataStore: (_, c) => c.UseDataStore(StorageEngineDatabaseType.Postgres, ConnectionString),
                dataPlugin: (_, c) =>
                {
                    c.AddPlugin(new StorageDataPluginConfigItem { PluginName = "server", Version = 1, DataModels = new[] { typeof(Document) } });
                    c.AddPlugin(new StorageDataPluginConfigItem { PluginName = plugin.Key, Version = 1, DataModels = plugin.StorageCollections.ToArray() });
                },
                userProvider: (_, c) => c.SetUserProvider(_ => Users.LocalAdmin),
                executeSession: (_, c) => c.UseAlternativeReadPermission(Operations.Execute));
            builder.Services.AddScheduleService(builder.Configuration);
            builder.Services.AddSingleton<ILicenseService>(Server).AddSingleton<IHttpLoopback2>(Server).AddSingleton<IAuditLogService>(Server);
            builder.Services.AddSingleton<INotificationChannelProviderFactory>(Channels);
            builder.Services.AddSingleton<ICOTAnalyzerFactory>(_ => new SumAnalyzer(ConnectionString));
            builder.Services.AddHttpContextAccessor();
            builder.Services.AddDefaultCorrelationId();
            builder.Services.AddAuthentication("Test").AddScheme<AuthenticationSchemeOptions, MonitorUserHandler>("Test", null);
            builder.Services.AddAuthorization();
            builder.Services.AddControllers().AddNewtonsoftJson()
                .ConfigureApplicationPartManager(apm => apm.ApplicationParts.Add(new AssemblyPart(typeof(DataMonitoringPlugin).Assembly)));
            repository.ConfigureServices(builder.Services, builder.Configuration);
            _app = builder.Build();
            // TestServer leaves the connection addresses empty; the server's Kestrel sets them.
            _app.Use((context, next) =>
            {
                context.Connection.LocalIpAddress = System.Net.IPAddress.Loopback;
                context.Connection.RemoteIpAddress = System.Net.IPAddress.Loopback;
                return next();
            });
            _app.UseCorrelationId();
            _app.UseAuthentication();
            _app.UseAuthorization();
            _app.MapControllers();
            repository.Configure(_app);
            var schedule = _app.Services.GetRequiredService<IScheduleService>();
            schedule.RegisterStop(_stop.Token);
            schedule.Start();
            await _app.StartAsync();
            Client = _app.GetTestClient();
            Sessions = _app.Services.GetRequiredService<IStorageSessionFactory>();
            await Sql("create table sales(dataset text, amount int)");
        }

        /// <summary>Runs SQL on the test database.</summary>
        public async Task Sql(string sql)
        {
            await using var connection = new NpgsqlConnection(ConnectionString);
            await connection.OpenAsync();
            await new NpgsqlCommand(sql, connection).ExecuteNonQueryAsync();
        }

        /// <summary>Adds rows of a dataset.</summary>
        public async Task AddSales(string datasetId, params int[] amounts)
        {
            foreach (var amount in amounts)
            {
                await Sql($"insert into sales values ('{datasetId}', {amount})");
            }
        }

        /// <summary>Stores a document as the server would.</summary>
        public string Store(string title, string documentType, string fileExt)
        {
            using var session = Sessions.OpenSession(Users.LocalAdmin);
            var attachmentId = session.UploadAttachment<Document>(new MemoryStream(new byte[] { 1 }));
            var document = session.Add(new Document { Title = title, DocumentType = documentType, FileExt = fileExt }, attachmentId);
            // Monitoring users may read and run it.
            session.ChangePermission(document, "view-data-monitoring", Operations.Read | Operations.Execute);
            session.ApplyChanges();
            return document.Id;
        }

        public async Task DisposeAsync()
        {
            _stop.Cancel();
            await _app.StopAsync();
            await _app.DisposeAsync();
            NpgsqlConnection.ClearAllPools();
            await using var admin = new NpgsqlConnection(Admin);
            await admin.OpenAsync();
            await new NpgsqlCommand($"drop database if exists {_database} with (force)", admin).ExecuteNonQueryAsync();
        }
    }
}
