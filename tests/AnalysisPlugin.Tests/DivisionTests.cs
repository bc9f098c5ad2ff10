using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Npgsql;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>DAX division by the operator on a direct-mode model (DIVIDE's IF with a NULL branch compiles, then meets 052's ISNULL).</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task Division_gives_the_quotients_SQL_gives()
        {
            var (_, saved) = await _host.SaveModelAsync(0, "orders", "stores", "products");
            var modelId = (string)saved.SelectToken("result.newDocumentId");
            var expected = new List<decimal>();
            await using (var connection = new NpgsqlConnection(_host.SalesConnection))
            {
                await connection.OpenAsync();
                await using var reader = await new NpgsqlCommand("select round(amount / store_id, 6) from orders order by 1", connection).ExecuteReaderAsync();
                while (await reader.ReadAsync()) expected.Add(reader.GetDecimal(0));
            }
            var rows = await _host.QueryAsync(modelId, "EVALUATE SELECTCOLUMNS('orders',\"d\",[amount]/[store_id])");
            Assert.Equal(expected, rows.Select(r => Math.Round((decimal)r["d"], 6)).OrderBy(d => d));
        }
    }
}
