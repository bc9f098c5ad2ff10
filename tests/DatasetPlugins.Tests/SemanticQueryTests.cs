using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.Streaming.Client;
using Npgsql;
using Xunit;

namespace DatasetPlugins.Tests
{
    /// <summary>
    /// Semantic queries (084's api/semantic/data) on a model the started server generates from a
    /// sales table of the test's own database, answers checked against SQL on it.
    /// </summary>
    public class SemanticQueryTests : IClassFixture<ServerWithSalesDb>
    {
        private readonly ServerWithSalesDb _host;

        public SemanticQueryTests(ServerWithSalesDb host) => _host = host;

        [Fact]
        public async Task An_integer_column_has_its_aggregate_variations_and_takes_a_constant_filter()
        {
            var fields = new[] { "Category", "[Total Quantity]", "[Avg Quantity]", "[Min Quantity]", "[Max Quantity]" };
            using var command = await CommandAsync($"select {string.Join(", ", fields)} from [Sales Fact] where In([Quantity], 1, 2, 3)");
            Assert.Equal(new[] { AggregateFunction.None, AggregateFunction.Sum, AggregateFunction.Avg, AggregateFunction.Min, AggregateFunction.Max },
                fields.Select(command.GetAggregateFunction));
            Assert.Equal(await QueryAsync("select category, sum(quantity), avg(quantity), min(quantity), max(quantity) from sales_fact where quantity in (1, 2, 3) group by category"),
                Rows(command.ExecuteReader()));
        }

        [Fact]
        public async Task An_array_parameter_DateDiff_on_a_date_column_and_Switch_filter_as_SQL_does()
        {
            foreach (var (filter, where) in new[]
            {
                ("In([Category], @p)", "category in ('Toys', 'Food')"),
                ("DateDiff(\"DAY\", Date(2024, 1, 1), DateOnly([[Sale Date]])) = 10", "sale_date - date '2024-01-01' = 10"),
                ("DateDiff(\"HOUR\", Date(2024, 1, 1), DateOnly([[Sale Date]])) > 800", "(sale_date - date '2024-01-01') * 24 > 800"),
                ("Switch(EqualTo([Quantity], 1), \"one\", EqualTo([Quantity], 2), \"two\") = \"two\"", "quantity = 2"),
            })
            {
                using var command = await CommandAsync("select [Sale Id] from [Sales Fact] where " + filter);
                var values = command.CreateParameter();
                values.ParameterName = "p";
                values.Value = new[] { "Toys", "Food" };
                command.Parameters.Add(values);
                Assert.Equal(await QueryAsync("select sale_id from sales_fact where " + where), Rows(command.ExecuteReader()));
            }
        }

        /// <summary>A command on a semantic model generated from the sales table.</summary>
        private async Task<SemanticDataCommand> CommandAsync(string query)
        {
            await QueryAsync("create table if not exists sales_fact (sale_id int primary key, category text, sale_date date, quantity int);" +
                "insert into sales_fact values (1, 'Toys', '2024-01-11', 1), (2, 'Food', '2024-01-21', 2), (3, 'Tools', '2024-02-01', 5), (4, 'Toys', '2024-02-03', 3)," +
                "(5, 'Food', '2024-03-01', 2), (6, 'Tools', '2024-03-05', 1), (7, 'Toys', '2024-03-09', 3) on conflict do nothing");
            var model = await _host.PostAsync("api/semantic", new { Name = "Sales " + Guid.NewGuid().ToString("N"), Provider = "Postgres", ConnectionString = _host.SalesConnection,
                Tables = new[] { "public.sales_fact" } });
            var connection = new SemanticDataConnection($"Host={_host.Server.Url};AccessToken={_host.Token};DataSourceId={model["id"]}");
            connection.Open();
            var command = (SemanticDataCommand)connection.CreateCommand();
            command.CommandText = query;
            return command;
        }

        private async Task<List<string>> QueryAsync(string sql)
        {
            await using var connection = new NpgsqlConnection(_host.SalesConnection);
            await connection.OpenAsync();
            return Rows(await new NpgsqlCommand(sql, connection).ExecuteReaderAsync());
        }

        /// <summary>The rows as text, in order, fractions to four places.</summary>
        private static List<string> Rows(DbDataReader reader)
        {
            using (reader)
            {
                var rows = new List<string>();
                while (reader.Read())
                {
                    rows.Add(string.Join(" ", Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetValue(i) is var v && (v is double || v is decimal)
                        ? Math.Round(Convert.ToDouble(v), 4).ToString(CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture))));
                }
                return rows.OrderBy(r => r, StringComparer.Ordinal).ToList();
            }
        }
    }
}
