using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CorrelationId.Abstractions;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Identity.Controllers.Account;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Dataset.Services;
using GrapeCity.Enterprise.Server.DataMonitoring.Helper;
using GrapeCity.Enterprise.Server.DataMonitoring.Models;
using GrapeCity.Enterprise.Server.DataMonitoring.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using Server.Tests;
using Xunit;

namespace DatasetPlugins.Tests
{
    /// <summary>
    /// The sales database and the MemoryDB stand-in beside the server program run in this process,
    /// unlicensed, its e-mail going to a loopback SMTP listener.
    /// </summary>
    public sealed class InProcessServerWithSalesDb : ServerWithSalesDb
    {
        public ServerInProcess InProcess { get; private set; }
        public SmtpSink Smtp { get; } = new SmtpSink();

        protected override async Task<ServerProcess> StartServerAsync(Dictionary<string, string> settings)
        {
            settings["portal:portal:portalUri"] = "http://portal.example.test/";
            settings["server:smtp:ServerAddress"] = "127.0.0.1";
            settings["server:smtp:ServerPort"] = Smtp.Port.ToString();
            settings["server:smtp:EnableSsl"] = "false";
            settings["server:smtp:senderName"] = "Report Server";
            settings["server:smtp:senderEmail"] = "noreply@example.test";
            InProcess = await ServerInProcess.StartAsync(settings);
            return InProcess.Server;
        }

        protected override async Task StopServerAsync()
        {
            await InProcess.DisposeAsync();
            Smtp.Dispose();
        }
    }

    /// <summary>
    /// Jobs the licence refuses on a fresh server, each begun just behind its check through the
    /// class the program calls once the check has passed, taken from the program's own services.
    /// </summary>
    public partial class BehindTheLicenceTests : IClassFixture<InProcessServerWithSalesDb>
    {
        private readonly InProcessServerWithSalesDb _host;

        public BehindTheLicenceTests(InProcessServerWithSalesDb host) => _host = host;

        // What DataSourceAPIService.AddDataSourceAsync does once the licence count allows it.
        private async Task<string> AddSourceAsync(string name, string connectionString = null)
        {
            var services = _host.InProcess.Services;
            using var session = services.GetRequiredService<IStorageSessionFactory>().OpenSession(Users.LocalAdmin);
            var source = (await services.GetRequiredService<IOperativeDataSourceService>().AddDataSourceAsync(session, name,
                new DataSourceDocument { Provider = "Postgres", ConnectionString = connectionString ?? _host.SalesConnection }, false)).Id;
            await session.ApplyChangesAsync();
            return source;
        }

        [Fact]
        public async Task A_data_source_added_behind_the_licence_check_lists_its_tables_and_previews_one()
        {
            var id = await AddSourceAsync("Sales db");

            var schemas = JObject.Parse(await _host.Admin.GetStringAsync($"api/datasource/schemas?ids={id}"));
            Assert.Contains("sales", schemas.SelectTokens("result[0].tables[*].originName").Select(t => (string)t));
            var preview = await _host.PostAsync("api/datasetmanagement/tablePreview", new { DatasourceId = id, SchemaName = "public", TableName = "sales", RowLimit = 10 });
            Assert.Equal(new[] { "id", "region", "amount" }, preview["header"].Select(h => (string)h["Name"]));
            Assert.Equal(new[] { "North", "South", "North" }, preview["rows"].Select(r => (string)r[1]));
            Assert.Equal(120m, preview["rows"].Sum(r => (decimal)r[2]));
        }

        [Fact]
        public async Task A_monitoring_rule_added_behind_the_licence_check_fires_on_its_schedule_and_mails_its_alert()
        {
            // A streaming dataset (creating one is not licence-checked) holding two pushed rows.
            var created = await _host.PostAsync("api/streamingdatasets", new
            {
                Name = "Shop",
                Columns = new[] { new { Name = "region", DbColumnName = "c1", Type = "Text" }, new { Name = "amount", DbColumnName = "c2", Type = "Number" } },
                ResidenceTime = 3600000,
                PushDataToken = "t1",
            });
            var datasetId = (string)created["newDatasetId"];
            await _host.PostAsync($"api/streamingdatasets/{datasetId}/data?pushDataToken=t1", new { Columns = new[] { "region", "amount" }, Rows = new[] { new object[] { "North", 40 }, new object[] { "South", 50 } } });

            // The admin signed in as the login form signs a user in (AccountHelper); the request carries
            // that sign-in's cookie, which the server's cookie validation turns into the user's token.
            var services = _host.InProcess.Services;
            var signIn = services.GetRequiredService<IHttpContextFactory>().Create(new DefaultHttpContext().Features);
            await ActivatorUtilities.CreateInstance<AccountHelper>(signIn.RequestServices, NullLogger.Instance).SignInAsync(signIn,
                new UserSignInContext { Context = new TokenGenerationContext { ProviderName = "local", UserName = "admin", Password = "admin" } });
            var request = services.GetRequiredService<IHttpContextFactory>().Create(new DefaultHttpContext().Features);
            request.Connection.LocalIpAddress = request.Connection.RemoteIpAddress = IPAddress.Loopback;
            request.Request.Headers.Cookie = string.Join("; ", signIn.Response.Headers.SetCookie.Select(c => c.Split(';')[0]));
            request.User = (await request.AuthenticateAsync()).Principal;
            services.GetRequiredService<ICorrelationContextFactory>().Create(Guid.NewGuid().ToString(), "X-Correlation-ID");

            // What DataMonitoringController.AddDataMonitoring does once the licence count allows it:
            // a rule over the sum of the amounts, evaluated every two seconds, mailing once an hour.
            var rule = JObject.FromObject(new
            {
                Name = "Big sales",
                DashboardId = "board1",
                Query = new { DocumentId = datasetId, Field = "amount", AggregateModels = "[{\"pivots\":[{\"id\":\"p1\",\"values\":[{\"column\":{\"tableName\":\"Shop\",\"columnId\":\"amount\"}}]}]}]" },
                Condition = new { Operator = ">", Threshold = "80" },
                Notifications = new[] { new { Channel = "Email", Content = "{datamonitorname}: {field} is {value} {condition} {threshold}", Contacts = new[] { new { Address = "boss@example.test" } } } },
                NotificationStrategy = new { Type = "Notification_On_A_Period_Of_Time_Trigger", Definition = new { Within = "1", TimeUnit = "Hour" } },
                ExecutionPlan = new { Pattern = "0/2 * * * * ?", TimezoneId = "UTC" },
            }).ToObject<DataMonitoringRequestModel>();
            rule.Query.EncryptReferenceToken = TokenHelper.ExtractAndEncryptRefreshToken(request);
            rule.Query.CreatedByIntegration = TokenHelper.ExtractIsIntegration(request);
            await request.RequestServices.GetRequiredService<IDataMonitoringService>().AddDataMonitoring(request.RequestServices.GetRequiredService<IStorageSession>(), rule);

            // The server's scheduler fires the rule's job and runs it as the rule's user.
            Assert.True(_host.Smtp.Messages.TryTake(out var mail, TimeSpan.FromSeconds(60)));
            Assert.Contains("To: boss@example.test", mail);
            Assert.Contains("Subject: Big sales", mail);
            Assert.Contains("Big sales: amount is 90 > 80", mail);
        }
    }
}
