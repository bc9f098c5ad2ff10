using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Npgsql;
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
            var source = await AddSourceAsync("Overlap db");
            var output = new ConcurrentQueue<string>();
            var temp = Path.Combine(Path.GetTempPath(), "cotworker_" + Guid.NewGuid().ToString("N"));
            using var worker = await StartCotWorkerAsync(temp, output);
            try
            {
                var before = await CotTablesAsync();
                var added = await AddCachedDatasetAsync("Overlap sales", "Overlap db", source, "overlap_sales", "id", "amount");
                var refresh = await _host.Admin.PutAsync($"api/datasetmanagement/refreshCot/{(string)added["id"]}", null);
                var taskId = (string)JObject.Parse(await refresh.Content.ReadAsStringAsync())["taskId"];

                var refreshed = JObject.Parse(await _host.Admin.GetStringAsync($"api/datasetmanagement/waitCotTask/{taskId}"));
                var faults = await TaskFaultsAsync();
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
