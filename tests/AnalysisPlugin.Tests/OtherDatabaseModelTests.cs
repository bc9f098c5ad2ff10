using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using MySqlConnector;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>DAX and dashboard pivots on models over a MariaDB database and a SQLite file, against SQL on the same tables.</summary>
    public partial class ServerModelTests
    {

        /// <summary>A live model auto-mapped from one table of the data source and saved, by its id.</summary>
        private async Task<string> SaveModelAsync(string provider, string connectionString, string schema, string table)
        {
            var created = await _host.PostAsync("api/analysis/autocreate", new
            {
                DataSourceInfo = new { Id = "ds1", Type = 0, Provider = provider, ConnectionString = connectionString },
                Options = new { LimitedTableNames = new[] { new { Schema = schema, Table = table } } },
                ModelType = 0,
            });
            Assert.True((bool)created["succeeded"], created.ToString());
            var saved = await _host.PostAsync("api/analysis/save", new { DataSourceInfos = new[] { created.SelectToken("result.dataSource") }, Model = created.SelectToken("result.model"), DocumentTitle = provider + " " + table, ModelType = 0 });
            return (string)saved.SelectToken("result.newDocumentId");
        }

        private static List<string> Rows(System.Data.Common.DbCommand command)
        {
            var rows = new List<string>();
            using var reader = command.ExecuteReader();
            while (reader.Read()) rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Text(reader.GetValue(i)))));
            return rows.OrderBy(r => r).ToList();
        }

        [Fact]
        public async Task FIND_LEN_and_WEEKNUM_on_a_MariaDB_model_answer_what_SQL_answers()
        {
            var database = "analysis_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var connectionString = $"{MariaDb};Database={database}";
            using (var admin = new MySqlConnection(MariaDb))
            {
                admin.Open();
                new MySqlCommand($"create database {database} character set utf8mb4", admin).ExecuteNonQuery();
            }
            try
            {
                List<string> expected;
                using (var connection = new MySqlConnection(connectionString))
                {
                    connection.Open();
                    new MySqlCommand("create table items (id int primary key, name varchar(40), sold date);" +
                        "insert into items values (1, 'Kettle', '2023-11-20'), (2, 'Kettleé', '2023-12-31'), (3, 'Teapot', '2024-01-03')", connection).ExecuteNonQuery();
                    // FIND is case-sensitive, LEN counts characters, WEEKNUM is the ISO week (mode 3).
                    expected = Rows(new MySqlCommand("select id, instr(name collate utf8mb4_bin, 'T'), char_length(name), week(sold, 3) from items", connection));
                }
                var modelId = await SaveModelAsync("MySql", connectionString, database, "items");
                Assert.Equal(expected, Rows(await _host.QueryAsync(modelId, "EVALUATE SELECTCOLUMNS('items', \"i\", [id], \"f\", FIND(\"T\", [name]), \"l\", LEN([name]), \"w\", WEEKNUM([sold]))")));
            }
            finally
            {
                MySqlConnection.ClearAllPools();
                using var admin = new MySqlConnection(MariaDb);
                admin.Open();
                new MySqlCommand($"drop database if exists {database}", admin).ExecuteNonQuery();
            }
        }

        [Fact]
        public async Task Sums_date_parts_WEEKNUM_and_a_paged_table_on_a_SQLite_model_answer_what_SQL_answers()
        {
            var file = Path.Combine(Path.GetTempPath(), "analysis_" + Guid.NewGuid().ToString("N") + ".db");
            try
            {
                List<string> sums, parts, page;
                using (var connection = new SqliteConnection($"Data Source={file};Pooling=False"))
                {
                    connection.Open();
                    using var command = connection.CreateCommand();
                    // Whole amounts are stored as integers: the first region's sum is one.
                    command.CommandText = "create table sales (id integer primary key, region text, sold datetime, amount numeric);" +
                        "insert into sales values (1, 'A', '2024-01-03 10:00:00', 100), (2, 'A', '2023-12-31 00:00:00', 200), (3, 'B', '2024-02-29 23:59:59', 500.5), (4, 'B', '2021-01-01 08:00:00', 488.4)";
                    command.ExecuteNonQuery();
                    command.CommandText = "select region, sum(amount) from sales group by region";
                    sums = Rows(command);
                    command.CommandText = "select id, sold from sales";
                    // Year, month, day and the ISO week of each sale.
                    parts = Rows(command).Select(r => r.Split('|')).Select(r => (r[0], DateTime.Parse(r[1], CultureInfo.InvariantCulture)))
                        .Select(r => $"{r.Item1}|{r.Item2.Year}|{r.Item2.Month}|{r.Item2.Day}|{ISOWeek.GetWeekOfYear(r.Item2)}").ToList();
                    command.CommandText = "select id from sales order by id desc limit 3";
                    page = Rows(command);
                }
                var modelId = await SaveModelAsync("SQLite", $"Data Source={file}", "main", "sales");

                var column = (string name) => new { tableName = "sales", columnId = name };
                var pivot = JsonConvert.SerializeObject(new[] { new {
                    pivots = new[] { new { id = "p", dimensions = new[] { new { column = column("region") } }, values = new[] { new { aggregationType = "sum", column = column("amount") } } } },
                    tables = new[] { new { id = "t", dimensions = new[] { new { column = column("id"), orderBy = new { type = "auto", order = "descending" } } }, options = new { capacity = 3, index = 0 } } } } });
                var answer = await _host.PostAsync($"api/pivot?datasetId={modelId}", pivot);
                var columns = (answer.SelectToken("pivot.p") as JArray)?.Select(c => c.Select(v => Text(((JValue)v).Value)).ToArray()).ToArray();
                Assert.True(columns != null, answer + string.Join("\n", _host.Server.Output.TakeLast(30)));
                // Columns: region, its order, the sum.
                Assert.Equal(sums, columns[0].Select((region, i) => region + "|" + columns[2][i]).OrderBy(r => r));
                var detail = answer.SelectToken("table.t[0]") as JArray;
                Assert.True(detail != null, answer.ToString());
                Assert.Equal(page, detail.Select(v => Text(((JValue)v).Value)).OrderBy(r => r));

                Assert.Equal(parts.OrderBy(r => r), Rows(await _host.QueryAsync(modelId, "EVALUATE SELECTCOLUMNS('sales', \"i\", [id], \"y\", YEAR([sold]), \"m\", MONTH([sold]), \"d\", DAY([sold]), \"w\", WEEKNUM([sold]))")));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
