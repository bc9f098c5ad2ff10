using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>A dashboard pivot's calculated values over a star schema, live and cache-mode, against SQL's window functions.</summary>
    public partial class ServerModelTests
    {
        private static readonly ConcurrentDictionary<string, Task<string>> CalcModels = new();
        private static readonly object Year = new { tableName = "cv_sales", columnId = "sale_date", subColumnType = "Year" };
        private static readonly object Month = new { tableName = "cv_sales", columnId = "sale_date", subColumnType = "Month" };
        private static readonly object Region = new { tableName = "cv_region", columnId = "name" };
        private static readonly object Category = new { tableName = "cv_product", columnId = "category" };
        private static readonly object Revenue = new { aggregationType = "sum", column = new { tableName = "cv_sales", columnId = "revenue" } };
        private const string ByMonth = "with m as (select extract(year from sale_date)::int y, extract(month from sale_date)::int mo, sum(revenue) s from cv_sales group by 1, 2) ";
        private const string ByRegion = "with m as (select r.name, p.category, sum(revenue) s from cv_sales f join cv_region r on r.id = f.region_id join cv_product p on p.id = f.product_id group by 1, 2) ";

        /// <summary>The star schema's model in the mode (0 live, 1 cache, loaded into the cluster), made once per fixture.</summary>
        private Task<string> CalcModelAsync(int mode) => CalcModels.GetOrAdd(_host.SalesDatabase + mode, async _ =>
        {
            if (mode == 0)
            {
                await ExecuteAsync("create table cv_region (id int primary key, name text); create table cv_product (id int primary key, name text, category text);" +
                    "create table cv_sales (id int primary key, region_id int references cv_region, product_id int references cv_product, sale_date date, revenue numeric(10,2));" +
                    "insert into cv_region values (1, 'North'), (2, 'South'), (3, 'East'); insert into cv_product values (1, 'Tea', 'Drink'), (2, 'Coffee', 'Drink'), (3, 'Cake', 'Food');" +
                    "insert into cv_sales values (1, 1, 1, '2023-02-10', 10), (2, 2, 3, '2023-07-01', 25.5), (3, 3, 2, '2023-07-20', 7), (4, 1, 2, '2024-01-05', 12), (5, 2, 1, '2024-01-20', 30)," +
                    "(6, 3, 3, '2024-02-11', 8.25), (7, 1, 3, '2024-03-03', 40), (8, 2, 2, '2024-03-30', 5.25), (9, 3, 1, '2024-05-14', 22), (10, 1, 1, '2024-05-15', 16), (11, 2, 3, '2024-06-01', 9.75)");
            }
            else
            {
                await CalcModelAsync(0);
            }
            var (created, saved) = await _host.SaveModelAsync(mode, "cv_region", "cv_product", "cv_sales");
            if (mode == 1)
            {
                var load = await _host.PostAsync("api/analysis/cachemode/getdata", new { DocumentId = (string)saved.SelectToken("result.newDocumentId"), LockNo = (string)saved.SelectToken("result.lockNo"),
                    DataSourceInfo = created.SelectToken("result.dataSource"), Entities = created.SelectToken("result.model.entities") });
                var state = await _host.PollCompletedAsync($"api/analysis/cachemode/getdata/query/{load.SelectToken("result.queryId")}");
                Assert.All((JArray)state.SelectToken("result.entityProcesses"), entity => Assert.True((bool)entity["succeeded"], state.ToString()));
            }
            return (string)saved.SelectToken("result.newDocumentId");
        });

        private static string RoundedCell(object value) => value is string text ? text : Math.Round(Convert.ToDecimal(value), 4).ToString("0.####");

        /// <summary>
        /// The pivot's rows (its dimensions, the sum of revenue and the calculated values) on the live and on the
        /// cache-mode model, each equal to the SQL's rows; `unique` names a column of row numbers, compared as the set of each sum's.
        /// </summary>
        private async Task AssertCalcPivotAsync(object[] dimensions, object[] calcValues, string sql, int unique = -1, object[] calcFilters = null)
        {
            var models = new[] { await CalcModelAsync(0), await CalcModelAsync(1) };
            var expected = new List<string[]>();
            await using (var connection = new NpgsqlConnection(_host.SalesConnection))
            {
                await connection.OpenAsync();
                await using var reader = await new NpgsqlCommand(sql, connection).ExecuteReaderAsync();
                while (await reader.ReadAsync()) expected.Add(Enumerable.Range(0, reader.FieldCount).Select(i => RoundedCell(reader.GetValue(i))).ToArray());
            }
            foreach (var mode in new[] { 0, 1 })
            {
                var pivot = JsonConvert.SerializeObject(new[] { new { tables = new object[0], pivots = new[] { new { id = "p1",
                    dimensions = dimensions.Select(column => new { column }), values = new[] { Revenue }, calcValues, calcFilters = calcFilters ?? new object[0] } } } });
                var answer = await _host.PostAsync($"api/pivot?datasetId={models[mode]}", pivot);
                // Columns: each dimension and its order, the sum, the calculated values.
                var columns = (answer.SelectToken("pivot.p1") as JArray)?.Select(c => c.ToArray()).Where((_, i) => i >= 2 * dimensions.Length || i % 2 == 0).ToArray();
                Assert.True(columns != null, $"mode {mode}: {answer}");
                var rows = columns[0].Select((_, r) => columns.Select(c => RoundedCell(((JValue)c[r]).Value)).ToArray()).ToList();
                Assert.Equal(Sorted(expected, dimensions.Length, unique), Sorted(rows, dimensions.Length, unique));
            }
        }

        private static List<string> Sorted(List<string[]> rows, int sum, int unique) => rows
            .Select(row => string.Join("|", row.Select((cell, i) => i != unique ? cell : string.Join(",", rows.Where(other => other[sum] == row[sum]).Select(other => other[i]).OrderBy(v => v)))))
            .OrderBy(row => row).ToList();

        private static object Calc(string type, string divideBy, object[] columns, object options) =>
            new { type, value = Revenue, divideBy = new { type = divideBy, columns }, options };

        [Fact]
        public async Task Accumulations_give_the_running_totals_and_averages_SQL_gives()
        {
            await AssertCalcPivotAsync(new[] { Year, Month }, new[] {
                Calc("accumulation", "partition", new object[0], new { accumulationType = "sum" }),
                Calc("accumulation", "partition", new[] { Year }, new { accumulationType = "sum" }),
                Calc("accumulation", "partition", new object[0], new { accumulationType = "avg" }) },
                ByMonth + "select y, mo, s, sum(s) over (order by y, mo), sum(s) over (partition by y order by mo), avg(s) over (order by y, mo) from m");
        }

        [Fact]
        public async Task Aggregations_over_a_partition_give_the_window_sums_and_averages_SQL_gives()
        {
            await AssertCalcPivotAsync(new[] { Year, Month }, new[] {
                Calc("aggregation", "partition", new[] { Year }, new { aggregationType = "sum" }),
                Calc("aggregation", "partition", new[] { Year }, new { aggregationType = "avg" }) },
                ByMonth + "select y, mo, s, sum(s) over (partition by y), avg(s) over (partition by y) from m");
        }

        [Fact]
        public async Task Identity_divided_by_a_year_group_gives_each_years_total_as_SQL_does()
        {
            await AssertCalcPivotAsync(new[] { Year, Month }, new[] { Calc("identity", "group", new[] { Year }, new { }) },
                ByMonth + "select y, mo, s, sum(s) over (partition by y) from m");
        }

        [Fact]
        public async Task Ranks_treat_ties_as_rank_count_dense_rank_and_row_number_do_in_SQL()
        {
            await AssertCalcPivotAsync(new[] { Region, Category }, new[] { "Competition", "ModifiedCompetition", "Dense", "Unique" }
                .Select(treatDuplicateAs => Calc("rank", "partition", new object[0], new { order = "descending", treatDuplicateAs })).ToArray(),
                ByRegion + "select name, category, s, rank() over w, count(*) over (w range between unbounded preceding and current row), dense_rank() over w, row_number() over w from m window w as (order by s desc)",
                unique: 6);
        }

        [Fact]
        public async Task Calculated_filters_keep_the_top_ranked_regions_and_those_whose_sum_lies_in_a_range_as_SQL_does()
        {
            const string byName = "with m as (select r.name, sum(revenue) s from cv_sales f join cv_region r on r.id = f.region_id group by 1) ";
            var range = new { min = 60, max = 75, minIncluded = true, maxIncluded = true };
            await AssertCalcPivotAsync(new[] { Region }, new object[0], byName + "select name, s from (select *, rank() over (order by s desc) k from m) x where k <= 2",
                calcFilters: new[] { new { type = "rank", value = Revenue, divideBy = new { type = "partition", columns = new object[0] },
                    filterBy = new { type = 20, range = new { min = 1, max = 2, minIncluded = true, maxIncluded = true } }, options = new { order = "descending", treatDuplicateAs = "Competition" } } });
            await AssertCalcPivotAsync(new[] { Region }, new object[0], byName + "select name, s from m where s between 60 and 75",
                calcFilters: new[] { new { type = "identity", value = Revenue, divideBy = new { type = "partition", columns = new object[0] }, filterBy = new { type = 20, range } } });
        }
    }
}
