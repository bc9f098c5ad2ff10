using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Dataset.Services;
using Grapecity.Enterprise.Server.Dataset.Tasks;
using Grapecity.Enterprise.Scheduler.Facade;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using Server.Tests;
using Xunit;

namespace DatasetPlugins.Tests
{
    public partial class BehindTheLicenceTests
    {
        [Fact]
        public async Task A_cached_dataset_added_through_its_route_is_cached_by_the_COT_worker_and_pivots_by_a_date_part_as_SQL_does()
        {
            var expected = new List<(int, decimal)>();
            await using (var connection = new NpgsqlConnection(_host.SalesConnection))
            {
                await connection.OpenAsync();
                await new NpgsqlCommand("create table cot_sales (id int, region text, sale_date date, amount numeric(10,2)); insert into cot_sales values " +
                    "(1, 'East', '2023-01-15', 40), (2, 'West', '2023-05-02', 30.25), (3, 'East', '2023-08-30', 21.5), (4, 'North', '2024-02-29', 12), " +
                    "(5, 'North', '2024-03-01', 8.75), (6, 'West', '2024-11-11', 59)", connection).ExecuteNonQueryAsync();
                await using var reader = await new NpgsqlCommand("select extract(quarter from sale_date)::int, sum(amount) from cot_sales group by 1 order by 1", connection).ExecuteReaderAsync();
                while (await reader.ReadAsync()) expected.Add((reader.GetInt32(0), reader.GetDecimal(1)));
            }
            var source = await AddSourceAsync("Cot db");
            var output = new ConcurrentQueue<string>();
            var temp = Path.Combine(Path.GetTempPath(), "cotworker_" + Guid.NewGuid().ToString("N"));
            using var worker = await StartCotWorkerAsync(temp, output);
            try
            {
                var added = await AddCachedDatasetAsync("Cot sales", "Cot db", source, "cot_sales", "id", "region", "sale_date", "amount");
                var id = (string)added["id"];

                // The cache task addDataset starts ends when the worker has built the cache.
                var faults = await TaskFaultsAsync();
                Assert.True(faults == "", faults + "\n" + string.Join("\n", output.TakeLast(20)));

                // Rows: the quarter of sale_date; value: the sum of amount.
                var pivot = JsonConvert.SerializeObject(new[] { new { tables = new object[0], pivots = new[] { new { id = "p1",
                    dimensions = new[] { new { column = new { tableName = "Cot sales", columnId = "sale_date", subColumnType = "Quarter" } } },
                    values = new[] { new { aggregationType = "sum", column = new { tableName = "Cot sales", columnId = "amount" } } } } } } });
                var answer = await _host.PostAsync($"api/pivot?datasetId={id}", JsonConvert.SerializeObject(pivot));
                var columns = (answer.SelectToken("pivot.p1") as JArray)?.Select(c => c.ToArray()).ToArray();
                Assert.True(columns != null, answer.ToString());
                Assert.Equal(expected, columns[0].Select((quarter, i) => ((int)quarter, (decimal)columns[2][i])).OrderBy(r => r));
            }
            finally
            {
                worker.StandardInput.WriteLine("q");
                if (!worker.WaitForExit(15000)) worker.Kill(true);
                if (Directory.Exists(temp)) Directory.Delete(temp, true);
            }
        }

        // The COT worker joined to the server's schedule service and its MonetDB cluster; refreshCot asks the schedule service for it.
        private async Task<Process> StartCotWorkerAsync(string temp, ConcurrentQueue<string> output)
        {
            var configuration = _host.InProcess.Services.GetRequiredService<IConfiguration>();
            var worker = ServerProcess.StartProgram(typeof(BehindTheLicenceTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "CotWorkerDirectory").Value,
                "Belrovan.CotWorker.dll", new[]
                {
                    "--urls=http://127.0.0.1:" + ServerProcess.FreePort(), "--Backend:ServerUrl=" + _host.Server.Url, "--TempDataFileDirectory=" + temp,
                    "--WorkerConfig:LocalHost=127.0.0.1", "--WorkerConfig:LocalPort=" + ServerProcess.FreePort(), "--WorkerConfig:ServerHost=127.0.0.1",
                    "--WorkerConfig:ServerPort=" + configuration["ScheduleConfig:Port"], "--WorkerConfig:LogLevel=WARNING",
                    "--MonetDbCluster:Client:MonetDbClientConfig:HostName=127.0.0.1", "--MonetDbCluster:Client:MonetDbClientConfig:Port=" + ServerProcess.FreePort(),
                    "--MonetDbCluster:Client:MonetDbClientConfig:SeedNodes:0=" + configuration["MonetDbCluster:Client:MonetDbClientConfig:SeedNodes:0"],
                    "--MonetDbCluster:Client:MonetDbClientConfig:LogLevel=WARNING", "--Serilog:MinimumLevel:Default=Warning",
                    "--DataExtraction:ConnectionString=" + configuration["DataExtraction:ConnectionString"],
                }, output);
            var schedule = _host.InProcess.Services.GetRequiredService<IScheduleService>();
            for (var i = 0; i < 300 && (await schedule.QueryOneTypeWorker("cot")).Length == 0; i++) await Task.Delay(200);
            return worker;
        }

        private Task<JToken> AddCachedDatasetAsync(string name, string sourceName, string source, string tableName, params string[] columns)
        {
            var table = $"[public].[{tableName}]({source})";
            return _host.PostAsync("api/datasetmanagement/addDataset", new
            {
                Name = name,
                Indexed = true,
                Query = new
                {
                    CommandType = "Model",
                    DataSources = new[] { new { Id = source, Name = sourceName } },
                    CommandModel = new
                    {
                        FirstTable = new { Id = "0", TableType = "NativeTable", TableName = table, DataSourceId = source, Filters = new object[0], SQlExpressions = new object[0], Tables = new object[0] },
                        JoinRelations = new object[0],
                    },
                },
                Fields = columns.Select(c => new { Table = table, Column = c, FieldType = "Normal" }),
                FilterConditions = new { ConditionType = "AndGroup" },
            });
        }

        // Waits for every dataset task and lists those that did not finish, but the tenant-less build addDataset
        // starts for a multi-tenant dataset, whose caches are built by organization (MultiTenantCotRefreshTests).
        private async Task<string> TaskFaultsAsync()
        {
            var tasks = _host.InProcess.Services.GetRequiredService<IDatasetTaskManager>();
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(120)))
            {
                foreach (var task in tasks.GetTaskInfoList()) await tasks.WaitAsync(task.TaskId, timeout.Token);
            }
            return string.Join("\n", tasks.GetTaskInfoList().Where(t => t.Status != DatasetTaskStatus.Finished && t.ErrorMessageKey != "err_CotTenantIsNull").Select(t => $"{t.Status}: {t.ExceptionFullMessage}"));
        }
    }
}
