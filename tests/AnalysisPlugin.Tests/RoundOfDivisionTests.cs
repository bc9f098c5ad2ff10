using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Npgsql;
using Server.Tests;
using Xunit;

namespace AnalysisPlugin.Tests
{
    /// <summary>ROUND of a division on a live model of a PostgreSQL database of its own, against SQL on the same table.</summary>
    public partial class ServerModelTests
    {
        [Fact]
        public async Task ROUND_of_a_division_on_a_live_PostgreSQL_model_answers_what_SQL_answers()
        {
            // A database without the MonetDB stand-in's functions, which the sales database holds.
            var database = "analysis_round_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            await using (var admin = new NpgsqlConnection(ServerProcess.Admin))
            {
                await admin.OpenAsync();
                await new NpgsqlCommand($"create database {database}", admin).ExecuteNonQueryAsync();
            }
            try
            {
                List<string> expected;
                await using (var connection = new NpgsqlConnection(ServerProcess.Connection(database)))
                {
                    await connection.OpenAsync();
                    await new NpgsqlCommand("create table product (product_id int primary key, unit_price numeric(10,2)); insert into product values (1, 12.5), (2, 80), (3, 10), (4, null)", connection).ExecuteNonQueryAsync();
                    expected = Rows(new NpgsqlCommand("select product_id, round(unit_price / 3, 2) from product", connection));
                }
                var modelId = await SaveModelAsync("Postgres", ServerProcess.Connection(database), "public", "product");
                Assert.Equal(expected, Rows(await _host.QueryAsync(modelId, "EVALUATE SELECTCOLUMNS('product', \"i\", [product_id], \"r\", ROUND([unit_price] / 3, 2))")));
            }
            finally
            {
                NpgsqlConnection.ClearAllPools();
                await using var admin = new NpgsqlConnection(ServerProcess.Admin);
                await admin.OpenAsync();
                await new NpgsqlCommand($"drop database if exists {database} with (force)", admin).ExecuteNonQueryAsync();
            }
        }
    }
}
