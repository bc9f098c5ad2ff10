using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>
    /// Dashboard pivots over a star schema of each test's own (region, product, sales; a region
    /// without sales), each compared with SQL on the same tables.
    /// </summary>
    public partial class ServerModelTests
    {
        /// <summary>The star schema under the prefix, and the id of a live model over its tables.</summary>
        private async Task<string> StarModelAsync(string p)
        {
            await ExecuteAsync($"create table {p}_region (id int primary key, region_name text); insert into {p}_region values (1, 'Tuscany'), (2, 'Bavaria'), (3, 'Nordland'), (4, 'Galicia');" +
                $"create table {p}_product (id int primary key, category text, name text); insert into {p}_product values (1, 'Living', 'Sofa'), (2, 'Kitchen', 'Table'), (3, 'Living', 'Lamp');" +
                $"create table {p}_sales (region_id int references {p}_region, product_id int references {p}_product, sale_date timestamp, quantity int, revenue numeric(10,2));" +
                $"insert into {p}_sales values (1, 1, '2024-01-05', 2, 100), (1, 2, '2024-02-10', 1, 40.5), (2, 3, '2024-02-11', 2, 30), (2, 1, '2024-03-01', 1, 120)," +
                "(4, 2, '2025-01-20', 3, 60), (4, 3, '2025-06-30', 2, 25.25), (1, 3, '2025-02-14', 2, 12)");
            var (_, saved) = await _host.SaveModelAsync(0, $"{p}_sales", $"{p}_region", $"{p}_product");
            return (string)saved.SelectToken("result.newDocumentId");
        }

        private static string Cell(object value) => value switch
        {
            null or JValue { Type: JTokenType.Null } => "",
            JValue { Type: JTokenType.Integer or JTokenType.Float } v => Cell(v.ToObject<decimal>()),
            JValue v => (string)v,
            decimal or double or int or long => System.Convert.ToDecimal(value).ToString("0.####", CultureInfo.InvariantCulture),
            _ => System.Convert.ToString(value, CultureInfo.InvariantCulture),
        };

        /// <summary>The pivot's columns as the dashboards' route answers them (each dimension with its order, then the values).</summary>
        private async Task<JToken[][]> PivotAsync(string modelId, object pivot, object filters = null)
        {
            var body = JsonConvert.SerializeObject(new[] { new { tables = new object[0], pivots = new[] { pivot }, filters } },
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            var answer = await _host.PostAsync($"api/pivot?datasetId={modelId}", body);
            var columns = (answer.SelectToken("pivot.p1") as JArray)?.Select(c => c.ToArray()).ToArray();
            Assert.True(columns != null, answer.ToString());
            return columns;
        }

        /// <summary>The pivot's rows, its dimensions' values and its values joined by '|', orders left out, sorted.</summary>
        private async Task<List<string>> PivotRowsAsync(string modelId, int dimensions, object pivot, object filters = null)
        {
            var columns = await PivotAsync(modelId, pivot, filters);
            var kept = columns.Where((_, i) => i >= 2 * dimensions || i % 2 == 0).ToArray();
            return Enumerable.Range(0, columns[0].Length).Select(r => string.Join("|", kept.Select(c => Cell(c[r])))).OrderBy(r => r).ToList();
        }

        /// <summary>The rows SQL gives, joined by '|', sorted.</summary>
        private async Task<List<string>> SqlRowsAsync(string sql)
        {
            await using var connection = new NpgsqlConnection(_host.SalesConnection);
            await connection.OpenAsync();
            await using var reader = await new NpgsqlCommand(sql, connection).ExecuteReaderAsync();
            var rows = new List<string>();
            while (await reader.ReadAsync())
                rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Cell(reader.IsDBNull(i) ? null : reader.GetValue(i)))));
            return rows.OrderBy(r => r).ToList();
        }

        private static object Col(string table, string id, string subColumnType = null) => new { tableName = table, columnId = id, subColumnType };

        private static object Leaf(object column, int type, object range, bool exclude = false) => new { columns = new[] { column }, filterBy = new { type, range, exclude } };

        private static object Tree(string type, params object[] items) => new { type, items };

        private static object Dim(object column, object orderBy = null) => new { column, orderBy };

        /// <summary>A pivot "p1" summing the revenue of the prefix's sales by the dimensions.</summary>
        private static object SumPivot(string p, object[] dimensions, object filters = null, object options = null) => new
        {
            id = "p1", dimensions, filters, options,
            values = new[] { new { aggregationType = "sum", column = Col($"{p}_sales", "revenue") } },
        };
    }
}
