using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator;
using Npgsql;
using Xunit;

namespace DataExtraction.Tests
{
    /// <summary>
    /// The COT SQL generator writes the SQL of a table (raw) model and of a pivot model over one
    /// table; the SQL runs on PostgreSQL.
    /// </summary>
    public class CotSqlGeneratorTests
    {
        private const string PgServer = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";

        private class Meta : ICotMeta
        {
            public string QuotedSchemaAndName => "\"public\".\"sales\"";
            public ICotColumn[] Columns { get; } = { new Col("region", ColumnLogicalDataType.Text), new Col("amount", ColumnLogicalDataType.Number) };
            public bool? SupportSortColumns => false;
        }

        private record Col(string Name, ColumnLogicalDataType LogicalDataType) : ICotColumn;

        private static List<string> Run(string cs, string sql)
        {
            var rows = new List<string>();
            using var c = new NpgsqlConnection(cs);
            c.Open();
            using var r = new NpgsqlCommand(sql, c).ExecuteReader();
            while (r.Read())
            {
                var cells = new List<string>();
                for (var i = 0; i < r.FieldCount; i++) cells.Add(Convert.ToString(r.GetValue(i), System.Globalization.CultureInfo.InvariantCulture));
                rows.Add(string.Join("|", cells));
            }
            return rows;
        }

        [Fact]
        public void Sql_for_a_table_and_a_pivot_model_runs_and_returns_the_rows()
        {
            var db = "cot_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            using (var admin = new NpgsqlConnection(PgServer)) { admin.Open(); new NpgsqlCommand($"create database {db}", admin).ExecuteNonQuery(); }
            var cs = $"{PgServer};Database={db}";
            try
            {
                Run(cs, "create table sales(region text, amount int); insert into sales values ('north',10),('south',5),('north',7),('east',2)");
                // A table page of two rows numbered by amount descending, and a pivot summing amount
                // by region in ascending order without the region "east".
                var json = @"{
                    tables: [{ id: 'raw', options: { capacity: 2, index: 0 }, dimensions: [
                        { column: { columnId: 'region' } },
                        { column: { columnId: 'amount' }, orderBy: { type: 'auto', order: 'descending' } } ] }],
                    pivots: [{ id: 'pivot',
                        dimensions: [{ column: { columnId: 'region' }, orderBy: { type: 'auto', order: 'ascending' } }],
                        values: [{ aggregationType: 'sum', column: { columnId: 'amount' } }],
                        filters: { type: 'and', items: [{ columns: [{ columnId: 'region' }],
                            filterBy: { type: 10, exclude: true, range: { items: [{ value: 'east' }] } } }] } }]
                }";
                var sql = new CotSQLGenerator().GetSql(json, new Meta());

                var raw = Run(cs, sql["raw"]);
                raw.Sort();
                Assert.Equal(new[] { "north|10", "north|7" }, raw);

                // Each region is followed by its place in the order, then the sum.
                var pivot = Run(cs, sql["pivot"]);
                pivot.Sort();
                Assert.Equal(new[] { "north|1|17", "south|2|5" }, pivot);
            }
            finally
            {
                NpgsqlConnection.ClearAllPools();
                using var admin = new NpgsqlConnection(PgServer);
                admin.Open();
                new NpgsqlCommand($"drop database if exists {db} with (force)", admin).ExecuteNonQuery();
            }
        }
    }
}
