using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Server.DataMonitoring.Models;
using GrapeCity.Enterprise.Server.DataMonitoring.Services;
using Grapecity.Enterprise.Scheduler.Facade;
using Grapecity.Enterprise.Scheduler.Facade.Models.Schedule;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DatasetPlugins.Tests
{
    public class DataMonitoringTests : IClassFixture<DataMonitoringHost>
    {
        private readonly DataMonitoringHost _host;

        public DataMonitoringTests(DataMonitoringHost host) => _host = host;

        private static StringContent Json(object value) => new StringContent(JToken.FromObject(value).ToString(), Encoding.UTF8, "application/json");

        private object Rule(string name, string dashboardId, string datasetId, string op, string threshold, string strategy) => new
        {
            Name = name,
            DashboardId = dashboardId,
            Query = new { DocumentId = datasetId, AggregateModels = "[{}]", Field = "amount" },
            Condition = new { Operator = op, Threshold = threshold },
            Notifications = new[]
            {
                new { Channel = "Email", Content = "{datamonitorname}: {field} is {value} {condition} {threshold}", Contacts = new[] { new { Address = "boss@example.com", DisplayName = "Boss" } } }
            },
            NotificationStrategy = new { Type = strategy, Definition = new { Within = "1", TimeUnit = "Hour" } },
            ExecutionPlan = new { Pattern = "0 0 3 * * ?", TimezoneId = "UTC" },
        };

        private async Task<JObject> Post(object rule)
            => JObject.Parse(await (await _host.Client.PostAsync("/api/data/monitorings", Json(rule))).Content.ReadAsStringAsync());

        /// <summary>Adds a rule and gives its id.</summary>
        private async Task<string> Add(object rule)
        {
            var added = await Post(rule);
            Assert.True((bool)added["success"], added.ToString());
            var name = (string)JToken.FromObject(rule)["Name"];
            var listed = JObject.Parse(await _host.Client.GetStringAsync("/api/data/monitorings?orderby=name&limit=-1&offset=-1"));
            return (string)((JArray)listed["result"]).Single(r => (string)r["name"] == name)["id"];
        }

        private async Task<TaskResult> Run(string id)
        {
            // The server's scheduler runs a fired data monitoring job as its task type with the
            // payload the plug-in stored in the job's task info.
            var quartz = _host.Services.GetRequiredService<IQuartzScheduler>();
            Assert.True(await quartz.CheckExistsAsync(id));
            var list = await _host.Services.GetRequiredService<DataMonitoringTaskService>().SynchronizeStoreAsync(_host.Sessions.OpenSession(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin), null);
            var info = list.Single(t => t.TaskId == id).TaskInfo.ToObject<ScheduledTaskInfoDTO>();
            Assert.Equal(DataMonitoringExecution.Instance.UniqueType, info.InternalScheduleKey);
            return await _host.Services.GetRequiredService<IScheduleService>().Schedule(new ScheduleTask
            {
                Type = DataMonitoringExecution.Instance,
                DocumentId = id,
                Payload = JsonConvert.DeserializeObject<Dictionary<string, object>>(info.Task.Payload),
                Claims = new[] { new Claim("userid", "watcher-id"), new Claim("name", "watcher"), new Claim("role", "view-data-monitoring") },
            });
        }

        [Fact]
        public async Task A_rule_over_a_dataset_is_scheduled_and_its_run_notifies_once_the_data_pass_the_threshold()
        {
            var dashboardId = _host.Store("Sales board", "dashboard", "dbd");
            var datasetId = _host.Store("Sales", "dataset", "cdst");
            await _host.AddSales(datasetId, 40, 50);

            var id = await Add(Rule("Big sales", dashboardId, datasetId, ">", "100", "Notification_On_Every_Trigger"));
            var listed = JObject.Parse(await _host.Client.GetStringAsync("/api/data/monitorings?orderby=name&limit=-1&offset=-1"));
            Assert.Equal("Running", (string)((JArray)listed["result"]).Single(r => (string)r["id"] == id)["statusInfo"]["status"]);

            // 90 does not pass 100: nothing is sent.
            var quiet = await Run(id);
            Assert.True(quiet.Succeeded, string.Join("; ", quiet.Errors?.Select(e => e.Message) ?? new string[0]));
            Assert.DoesNotContain(_host.Channels.Sent, m => m.Subject.EndsWith("Big sales"));

            await _host.AddSales(datasetId, 30);
            var alarm = await Run(id);
            Assert.True(alarm.Succeeded, string.Join("; ", alarm.Errors?.Select(e => e.Message) ?? new string[0]));
            var sent = Assert.Single(_host.Channels.Sent, m => m.Subject.EndsWith("Big sales"));
            Assert.Equal("Data Monitoring Trigger - Big sales", sent.Subject);
            Assert.Equal("Big sales: amount is 120 > 100", sent.Body);
            Assert.Equal(new[] { "boss@example.com" }, sent.To);

            var status = JObject.Parse(await _host.Client.GetStringAsync($"/api/data/monitorings/info/{id}"))["result"]["statusInfo"];
            Assert.True((bool)status["alarmStatus"]);
            Assert.Equal("120", (string)status["lastAlarmValue"]);
        }

        [Fact]
        public async Task A_rule_with_a_window_notifies_once_within_it_and_bad_or_repeated_rules_are_refused()
        {
            var dashboardId = _host.Store("Stock board", "dashboard", "dbd");
            var datasetId = _host.Store("Stock", "dataset", "cdst");
            await _host.AddSales(datasetId, 5);
            var id = await Add(Rule("Low stock", dashboardId, datasetId, "<", "10", "Notification_On_A_Period_Of_Time_Trigger"));

            Assert.True((await Run(id)).Succeeded);
            Assert.True((await Run(id)).Succeeded);
            Assert.Single(_host.Channels.Sent, m => m.Subject.EndsWith("Low stock"));

            var repeated = await Post(Rule("low STOCK", dashboardId, datasetId, "<", "10", "Notification_On_Every_Trigger"));
            Assert.False((bool)repeated["success"]);
            Assert.Equal(540003, (int)repeated["errorCode"]);
            Assert.Equal("low STOCK", (string)repeated["errorDataDict"]["name"]);

            var badOperator = await Post(Rule("Odd", dashboardId, datasetId, "~", "10", "Notification_On_Every_Trigger"));
            Assert.Equal(540001, (int)badOperator["errorCode"]);
        }
    }
}
