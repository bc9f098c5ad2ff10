using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CorrelationId.Abstractions;
using GrapeCity.Enterprise.Identity.Controllers.Account;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Server.DataMonitoring.Helper;
using GrapeCity.Enterprise.Server.DataMonitoring.Models;
using GrapeCity.Enterprise.Server.DataMonitoring.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace DatasetPlugins.Tests
{
    public partial class BehindTheLicenceTests
    {
        [Fact]
        public async Task A_monitoring_rule_added_behind_the_licence_check_is_enabled_in_its_detail()
        {
            // The admin signed in as the login form signs a user in; the rule is added as
            // DataMonitoringController.AddDataMonitoring adds it once the licence count allows it.
            var services = _host.InProcess.Services;
            var signIn = services.GetRequiredService<IHttpContextFactory>().Create(new DefaultHttpContext().Features);
            await ActivatorUtilities.CreateInstance<AccountHelper>(signIn.RequestServices, NullLogger.Instance).SignInAsync(signIn,
                new UserSignInContext { Context = new TokenGenerationContext { ProviderName = "local", UserName = "admin", Password = "admin" } });
            var request = services.GetRequiredService<IHttpContextFactory>().Create(new DefaultHttpContext().Features);
            request.Connection.LocalIpAddress = request.Connection.RemoteIpAddress = IPAddress.Loopback;
            request.Request.Headers.Cookie = string.Join("; ", signIn.Response.Headers.SetCookie.Select(c => c.Split(';')[0]));
            request.User = (await request.AuthenticateAsync()).Principal;
            services.GetRequiredService<ICorrelationContextFactory>().Create(Guid.NewGuid().ToString(), "X-Correlation-ID");
            var name = "Rule " + Guid.NewGuid().ToString("N");
            var rule = JObject.FromObject(new
            {
                Name = name,
                DashboardId = "board2",
                Query = new { DocumentId = "none", Field = "amount", AggregateModels = "[]" },
                Condition = new { Operator = ">", Threshold = "80" },
                Notifications = new[] { new { Channel = "Email", Content = "x", Contacts = new[] { new { Address = "boss@example.test" } } } },
                NotificationStrategy = new { Type = "Notification_On_A_Period_Of_Time_Trigger", Definition = new { Within = "1", TimeUnit = "Hour" } },
                ExecutionPlan = new { Pattern = "0 0 0 1 1 ?", TimezoneId = "UTC" },
            }).ToObject<DataMonitoringRequestModel>();
            rule.Query.EncryptReferenceToken = TokenHelper.ExtractAndEncryptRefreshToken(request);
            await request.RequestServices.GetRequiredService<IDataMonitoringService>().AddDataMonitoring(request.RequestServices.GetRequiredService<IStorageSession>(), rule);

            // the stored rule, as SQL reads it
            await using var db = new NpgsqlConnection(services.GetRequiredService<IConfiguration>()["Storage:ConnectionString"]);
            await db.OpenAsync();
            var stored = new NpgsqlCommand("select \"Id\", \"Enabled\" from \"dataMonitoring_DataMonitoring\" where \"Name\" = @name", db);
            stored.Parameters.AddWithValue("name", name);
            string id;
            bool enabled;
            await using (var reader = await stored.ExecuteReaderAsync())
            {
                Assert.True(await reader.ReadAsync());
                (id, enabled) = (reader.GetString(0), reader.GetBoolean(1));
            }
            var detail = JObject.Parse(await _host.Admin.GetStringAsync($"api/data/monitorings/detail/{id}"));
            Assert.Equal(name, (string)detail["result"]["name"]);
            Assert.True(enabled);
            Assert.Equal(enabled, (bool)detail["result"]["enable"]);
        }
    }
}
