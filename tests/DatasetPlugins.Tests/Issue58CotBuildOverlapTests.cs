using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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
using Newtonsoft.Json.Linq;
using Npgsql;
using Server.Tests;
using Xunit;

namespace DatasetPlugins.Tests
{
    public partial class BehindTheLicenceTests
    {
        private async Task<HashSet<string>> CotTablesAsync()
        {
            await using var connection = new NpgsqlConnection(_host.SalesConnection);
            await connection.OpenAsync();
            await using var reader = await new NpgsqlCommand("select table_name from information_schema.tables where table_schema = 'cyravex'", connection).ExecuteReaderAsync();
            var tables = new HashSet<string>();
            while (await reader.ReadAsync()) tables.Add(reader.GetString(0));
            return tables;
        }

        [Fact]
        public async Task A_COT_refresh_at_once_after_the_build_of_its_dataset_waits_for_the_build_and_leaves_one_cache_table()
        {
            await using (var connection = new NpgsqlConnection(_host.SalesConnection))
            {
                await connection.OpenAsync();
                await new NpgsqlCommand("create table overlap_sales (id int, amount numeric(10,2)); insert into overlap_sales select i, i * 1.5 from generate_series(1, 13) i", connection).ExecuteNonQueryAsync();
            }
            var services = _host.InProcess.Services;
            string source;
            using (var session = services.GetRequiredService<IStorageSessionFactory>().OpenSession(Users.LocalAdmin))
            {
                source = (await services.GetRequiredService<IOperativeDataSourceService>().AddDataSourceAsync(session, "Overlap db",
                    new DataSourceDocument { Provider = "Postgres", ConnectionString = _host.SalesConnection }, false)).Id;
                await session.ApplyChangesAsync();
            }

            var configuration = services.GetRequiredService<IConfiguration>();
            var output = new ConcurrentQueue<string>();
            var temp = Path.Combine(Path.GetTempPath(), "cotworker_" + Guid.NewGuid().ToString("N"));
            using var worker = ServerProcess.StartProgram(typeof(BehindTheLicenceTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "CotWorkerDirectory").Value,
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
            try
            {
                // refreshCot asks the schedule service for a COT worker.
                var schedule = services.GetRequiredService<IScheduleService>();
                for (var i = 0; i < 300 && (await schedule.QueryOneTypeWorker("cot")).Length == 0; i++) await Task.Delay(200);
                var before = await CotTablesAsync();

                var table = $"[public].[overlap_sales]({source})";
                var added = await _host.PostAsync("api/datasetmanagement/addDataset", new
                {
                    Name = "Overlap sales",
                    Indexed = true,
                    Query = new
                    {
                        CommandType = "Model",
                        DataSources = new[] { new { Id = source, Name = "Overlap db" } },
                        CommandModel = new
                        {
                            FirstTable = new { Id = "0", TableType = "NativeTable", TableName = table, DataSourceId = source, Filters = new object[0], SQlExpressions = new object[0], Tables = new object[0] },
                            JoinRelations = new object[0],
                        },
                    },
                    Fields = new[] { "id", "amount" }.Select(c => new { Table = table, Column = c, FieldType = "Normal" }),
                    FilterConditions = new { ConditionType = "AndGroup" },
                });
                var refresh = await _host.Admin.PutAsync($"api/datasetmanagement/refreshCot/{(string)added["id"]}", null);
                var taskId = (string)JObject.Parse(await refresh.Content.ReadAsStringAsync())["taskId"];

                var refreshed = JObject.Parse(await _host.Admin.GetStringAsync($"api/datasetmanagement/waitCotTask/{taskId}"));
                var tasks = services.GetRequiredService<IDatasetTaskManager>();
                using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(120)))
                {
                    foreach (var task in tasks.GetTaskInfoList()) await tasks.WaitAsync(task.TaskId, timeout.Token);
                }
                var faults = string.Join("\n", tasks.GetTaskInfoList().Where(t => t.Status != DatasetTaskStatus.Finished).Select(t => $"{t.Status}: {t.ExceptionFullMessage}"));
                Assert.True(faults == "", refreshed + "\n" + faults);
                Assert.Single((await CotTablesAsync()).Except(before));
            }
            finally
            {
                worker.StandardInput.WriteLine("q");
                if (!worker.WaitForExit(15000)) worker.Kill(true);
                if (Directory.Exists(temp)) Directory.Delete(temp, true);
            }
        }
    }
}
