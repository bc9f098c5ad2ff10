using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Dashboards.Plugin;
using GrapeCity.Enterprise.Storage;
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Plugins;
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
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace Dashboards.Tests
{
    /// <summary>
    /// Signs every request in as a dashboard author.
    /// </summary>
    public class AuthorHandler : AuthenticationHandler<AuthenticationSchemeOptions>
    {
        public AuthorHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
            : base(options, logger, encoder)
        {
        }

        protected override Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "author"), new Claim(ClaimTypes.Role, "create-dashboard") }, "Test");
            return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), "Test")));
        }
    }

    /// <summary>
    /// The plug-in joined to a web host as the server joins it (PluginRepository's
    /// ConfigureServices and Configure, its assembly as an MVC part), over a storage database
    /// of its own in the local PostgreSQL.
    /// </summary>
    public sealed class DashboardsHost : IAsyncLifetime
    {
        private const string Admin = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres";
        private readonly string _database = "dashboards_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private WebApplication _app;

        public HttpClient Client { get; private set; }
        public IStorageSessionFactory Sessions { get; private set; }

        public async Task InitializeAsync()
        {
            var repository = new PluginRepository { new PluginInfo(new DashboardPlugin()) };
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseTestServer();
            builder.Logging.ClearProviders();
            var connectionString = new NpgsqlConnectionStringBuilder(Admin) { Database = _database }.ConnectionString;
            builder.Services.AddStorageServices(
                dataStore: (_, c) => c.UseDataStore(StorageEngineDatabaseType.Postgres, connectionString),
                dataPlugin: (_, c) => c.AddPlugin(new StorageDataPluginConfigItem
                {
                    PluginName = "server",
                    Version = 1,
                    DataModels = new[] { typeof(Document), typeof(DocumentReference), typeof(PluginSettingsGroupEntry) },
                }),
                userProvider: (_, c) => c.SetUserProvider(_ => Users.LocalAdmin),
                executeSession: (_, c) => c.UseAlternativeReadPermission(Operations.Execute));
            builder.Services.AddAuthentication("Test").AddScheme<AuthenticationSchemeOptions, AuthorHandler>("Test", null);
            builder.Services.AddAuthorization();
            builder.Services.AddControllers().AddNewtonsoftJson()
                .ConfigureApplicationPartManager(apm => apm.ApplicationParts.Add(new AssemblyPart(typeof(DashboardPlugin).Assembly)));
            repository.ConfigureServices(builder.Services, builder.Configuration);
            _app = builder.Build();
            _app.UseAuthentication();
            _app.UseAuthorization();
            _app.MapControllers();
            repository.Configure(_app);
            await _app.StartAsync();
            Client = _app.GetTestClient();
            Sessions = _app.Services.GetRequiredService<IStorageSessionFactory>();
        }

        /// <summary>
        /// Stores a document of the given type with the given content, as an upload would.
        /// </summary>
        public string Store(string title, string documentType, string contentType, byte[] content)
        {
            using var session = Sessions.OpenSession(Users.LocalAdmin);
            var attachmentId = session.UploadAttachment<Document>(new MemoryStream(content));
            var document = session.Add(new Document { Title = title, DocumentType = documentType, ContentType = contentType }, attachmentId);
            session.ApplyChanges();
            return document.Id;
        }

        public async Task DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
            NpgsqlConnection.ClearAllPools();
            await using var admin = new NpgsqlConnection(Admin);
            await admin.OpenAsync();
            await new NpgsqlCommand($"drop database if exists {_database} with (force)", admin).ExecuteNonQueryAsync();
        }
    }

    public class DocumentsTests : IClassFixture<DashboardsHost>
    {
        private readonly DashboardsHost _host;

        public DocumentsTests(DashboardsHost host)
        {
            _host = host;
        }

        private static StringContent Json(object value) => new StringContent(JObject.FromObject(value).ToString(), Encoding.UTF8, "application/json");

        [Fact]
        public async Task Image_resources_are_served_with_their_type_and_a_missing_one_is_reported()
        {
            var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
            var id = _host.Store("logo.png", "image/png", "image/png", png);

            var response = await _host.Client.GetAsync($"api/dashboardResources/image/{id}");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("image/png", response.Content.Headers.ContentType.MediaType);
            Assert.Equal(png, await response.Content.ReadAsByteArrayAsync());

            // Asked again with the date it was last sent, the image is not sent again.
            var again = new HttpRequestMessage(HttpMethod.Get, $"api/dashboardResources/image/{id}");
            again.Headers.TryAddWithoutValidation("If-Modified-Since", response.Content.Headers.LastModified?.ToString("r") ?? response.Headers.GetValues("Last-Modified").First());
            Assert.Equal(HttpStatusCode.NotModified, (await _host.Client.SendAsync(again)).StatusCode);

            var missing = await _host.Client.GetAsync("api/dashboardResources/image/nothing");
            Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
            var error = JObject.Parse(await missing.Content.ReadAsStringAsync());
            Assert.Equal("nothing", (string)error.SelectToken("context.DocumentId"));
            Assert.Equal((int)GrapeCity.Enterprise.Dashboards.Plugin.Utils.DocumentType.Image, (int)error.SelectToken("context.DocumentType"));
        }
    }
}
