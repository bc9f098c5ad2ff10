using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MySqlConnector;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>A dashboard pivot with values on a model over a MariaDB database (provider MySql).</summary>
    public partial class ServerModelTests
    {
        private const string MariaDb = "Server=127.0.0.1;Port=3306;User ID=root;Password=root";

        private static async Task<List<string>> MariaDbRowsAsync(string connectionString, string sql)
        {
            await using var connection = new MySqlConnection(connectionString);
            await connection.OpenAsync();
            await using var reader = await new MySqlCommand(sql, connection).ExecuteReaderAsync();
            var rows = new List<string>();
            while (await reader.ReadAsync())
                rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Cell(reader.IsDBNull(i) ? null : reader.GetValue(i)))));
            return rows.OrderBy(r => r).ToList();
        }

        [Fact]
        public async Task Pivots_with_values_on_a_MariaDB_model_give_the_sums_SQL_gives()
        {
            var database = "analysis_my_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var connectionString = $"{MariaDb};Database={database}";
            await MariaDbRowsAsync(MariaDb, $"create database {database}");
            try
            {
                await MariaDbRowsAsync(connectionString, "create table region (id int primary key, region_name varchar(20)); insert into region values (1, 'Tuscany'), (2, 'Bavaria'), (3, 'Nordland');" +
                    "create table sales (region_id int, sale_date datetime, revenue decimal(10,2), foreign key (region_id) references region (id));" +
                    "insert into sales values (1, '2024-01-05', 100), (1, '2025-02-10', 40.5), (2, '2024-02-11', 30), (2, '2025-03-01', 120)");
                var created = await _host.PostAsync("api/analysis/autocreate", new
                {
                    DataSourceInfo = new { Id = "ds1", Type = 0, Provider = "MySql", ConnectionString = connectionString },
                    Options = new { LimitedTableNames = new[] { "sales", "region" }.Select(table => new { Schema = database, Table = table }), ConvertForeignKeysToRelations = true },
                    ModelType = 0,
                });
                var saved = await _host.PostAsync("api/analysis/save", new
                {
                    DataSourceInfos = new[] { created.SelectToken("result.dataSource") },
                    Model = created.SelectToken("result.model"),
                    DocumentTitle = database,
                    ModelType = 0,
                });
                var modelId = (string)saved.SelectToken("result.newDocumentId");
                Assert.True(modelId != null, created + saved.ToString());

                // By region; by a date part; by region with a filter on the year.
                Assert.Equal(await MariaDbRowsAsync(connectionString, "select r.region_name, sum(s.revenue) from sales s join region r on r.id = s.region_id group by 1"),
                    await PivotRowsAsync(modelId, 1, new { id = "p1", dimensions = new[] { Dim(Col("region", "region_name")) },
                        values = new[] { new { aggregationType = "sum", column = Col("sales", "revenue") } } }));
                Assert.Equal(await MariaDbRowsAsync(connectionString, "select year(sale_date), sum(revenue) from sales group by 1"),
                    await PivotRowsAsync(modelId, 1, new { id = "p1", dimensions = new[] { Dim(Col("sales", "sale_date", "Year")) },
                        values = new[] { new { aggregationType = "sum", column = Col("sales", "revenue") } } }));
                Assert.Equal(await MariaDbRowsAsync(connectionString, "select r.region_name, sum(s.revenue) from sales s join region r on r.id = s.region_id where year(s.sale_date) = 2025 group by 1"),
                    await PivotRowsAsync(modelId, 1, new { id = "p1", dimensions = new[] { Dim(Col("region", "region_name")) },
                        values = new[] { new { aggregationType = "sum", column = Col("sales", "revenue") } },
                        filters = Tree("and", Leaf(Col("sales", "sale_date", "Year"), 10, new { items = new[] { new { value = 2025 } } })) }));
            }
            finally
            {
                await MariaDbRowsAsync(MariaDb, $"drop database {database}");
            }
        }
    }
}
