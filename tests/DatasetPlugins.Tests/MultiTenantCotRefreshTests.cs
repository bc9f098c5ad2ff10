using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Npgsql;
using Server.Tests;
using Xunit;

namespace DatasetPlugins.Tests
{
    public partial class BehindTheLicenceTests
    {
        [Fact]
        public async Task A_multi_tenant_COT_refresh_by_role_caches_the_rows_of_that_organization_s_database()
        {
            // The data source's database is named by the organization (#{name}): the admin's (Global)
            // and East's, each with its own rows; the refresh by each role caches its organization's.
            var prefix = _host.SalesDatabase + "_";
            await using (var admin = new NpgsqlConnection(ServerProcess.Admin))
            {
                await admin.OpenAsync();
                foreach (var (name, rows) in new[] { ("Global", 3), ("East", 7) })
                {
                    await new NpgsqlCommand($"create database \"{prefix}{name}\"", admin).ExecuteNonQueryAsync();
                    await using var connection = new NpgsqlConnection(ServerProcess.Connection(prefix + name));
                    await connection.OpenAsync();
                    await new NpgsqlCommand($"create table tenant_sales (id int, amount numeric(10,2)); insert into tenant_sales select i, i * 2.5 from generate_series(1, {rows}) i", connection).ExecuteNonQueryAsync();
                }
            }
            var output = new ConcurrentQueue<string>();
            var temp = Path.Combine(Path.GetTempPath(), "cotworker_" + Guid.NewGuid().ToString("N"));
            using var worker = await StartCotWorkerAsync(temp, output);
            try
            {
                var east = (string)(await _host.PostAsync("api/v1/organizations", new { name = "East" }))["id"];
                var source = await AddSourceAsync("Tenant db", _host.SalesConnection.Replace(_host.SalesDatabase, prefix + "#{name}"));
                var added = await AddCachedDatasetAsync("Tenant sales", "Tenant db", source, "tenant_sales", "id", "amount");
                await using var cache = new NpgsqlConnection(_host.SalesConnection);
                await cache.OpenAsync();
                foreach (var (role, rows) in new[] { (east, 7L), ("global", 3L) })
                {
                    var before = await CotTablesAsync();
                    var answer = await (await _host.Admin.PostAsync($"api/datasetmanagement/refreshCot/{(string)added["id"]}/{role}", null)).Content.ReadAsStringAsync();
                    var taskId = (string)JObject.Parse(answer)["taskId"];
                    Assert.True(taskId != null, answer);
                    var faults = await TaskFaultsAsync();
                    Assert.True(faults == "", faults + "\n" + string.Join("\n", output.TakeLast(20)));

                    var table = Assert.Single((await CotTablesAsync()).Except(before));
                    Assert.Equal(rows, (long)await new NpgsqlCommand($"select count(*) from cyravex.\"{table}\"", cache).ExecuteScalarAsync());
                }
            }
            finally
            {
                worker.StandardInput.WriteLine("q");
                if (!worker.WaitForExit(15000)) worker.Kill(true);
                if (Directory.Exists(temp)) Directory.Delete(temp, true);
                await using var admin = new NpgsqlConnection(ServerProcess.Admin);
                await admin.OpenAsync();
                foreach (var name in new[] { "Global", "East" }) await new NpgsqlCommand($"drop database if exists \"{prefix}{name}\" with (force)", admin).ExecuteNonQueryAsync();
            }
        }
    }
}
