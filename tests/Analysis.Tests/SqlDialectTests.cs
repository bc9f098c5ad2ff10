using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.AnalysisModel.ProviderInfo;
using MySqlConnector;
using Npgsql;
using Xunit;

namespace Analysis.Tests
{
    /// <summary>
    /// SQL of the 064 dialects run on the real servers: PostgreSQL and MariaDB. The queries touch
    /// no table but a session's temporary one, so no database is made.
    /// </summary>
    public class SqlDialectTests
    {
        private const string Postgres = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres";
        private const string MariaDb = "Server=127.0.0.1;Port=3306;User=root;Password=root";

        [Fact]
        public void PostgresPaging_OffsetWithoutLimit_SkipsRows()
        {
            var syntax = SyntaxProviderFactory.GetSyntaxProvider("Postgres");
            var sql = syntax.LimitOffset(new QueryInfo("SELECT n FROM generate_series(1, 4) AS g(n)", null), new[] { new SortDataField("n", true) }, null, 1).Query;

            Assert.Equal(new object[] { 2, 3, 4 }, PostgresRows(sql).Select(r => r[0]));
        }

        [Fact]
        public void PostgresLocalEntity_StringLongerThan100_IsLoaded()
        {
            var syntax = SyntaxProviderFactory.GetSyntaxProvider("Postgres");
            var entity = new LocalEntityImpl
            {
                Id = "notes",
                Binding = "packet1",
                Attributes = new List<ILocalAttribute> { new LocalAttributeImpl { Name = "Note", Binding = "note", CLRDataTypeName = "System.String" } }
            };
            var note = new string('x', 150);
            var packet = new LocalDataPacketImpl { Id = "packet1", EntityId = "notes", Data = new[] { new[] { note } } };

            var sql = syntax.LocalEntityGenerator.PretreatmentSql(new[] { entity }, new[] { packet }) + syntax.LocalEntityGenerator.QueryTextSql(entity);

            Assert.Equal(note, PostgresRows(sql).Single()[0]);
        }

        [Fact]
        public void PostgresDateDiff_Quarter_CountsQuarterBoundaries()
        {
            var f = SyntaxProviderFactory.GetSyntaxProvider("Postgres").FunctionFormatter;
            var janToAug = f.FormatDateDiff("'QUARTER'", "DATE '2024-01-15'", "DATE '2024-08-15'");
            var marToApr = f.FormatDateDiff("'QUARTER'", "DATE '2024-03-31'", "DATE '2024-04-01'");

            var row = PostgresRows($"SELECT {janToAug}, {marToApr}").Single();
            Assert.Equal(2m, Convert.ToDecimal(row[0]));
            Assert.Equal(1m, Convert.ToDecimal(row[1]));
        }

        [Fact]
        public void PostgresDateDiff_MonthInsideMultiply_IsMultipliedWhole()
        {
            var f = SyntaxProviderFactory.GetSyntaxProvider("Postgres").FunctionFormatter;
            var twice = f.FormatMultiply("2", f.FormatDateDiff("'MONTH'", "DATE '2024-01-02'", "DATE '2024-03-05'"));

            Assert.Equal(4m, Convert.ToDecimal(PostgresRows($"SELECT {twice}").Single()[0]));
        }

        [Fact]
        public void MySqlLocalEntity_TwoIdenticalRows_AreBothKept()
        {
            var generator = SyntaxProviderFactory.GetSyntaxProvider("MySql").LocalEntityGenerator;
            var entity = new LocalEntityImpl
            {
                Id = "budget",
                Binding = "packet1",
                Attributes = new List<ILocalAttribute> { new LocalAttributeImpl { Name = "Region", Binding = "region", CLRDataTypeName = "System.String" } }
            };
            var packet = new LocalDataPacketImpl { Id = "packet1", EntityId = "budget", Data = new[] { new[] { "North" }, new[] { "North" } } };

            using var connection = new MySqlConnection(MariaDb);
            connection.Open();
            using var command = new MySqlCommand($"SELECT COUNT(*) FROM ({generator.QueryTextSql(entity, packet)}) AS t", connection);
            Assert.Equal(2L, Convert.ToInt64(command.ExecuteScalar()));
        }

        private static List<object[]> PostgresRows(string sql)
        {
            using var connection = new NpgsqlConnection(Postgres);
            connection.Open();
            using var command = new NpgsqlCommand(sql, connection);
            using var reader = command.ExecuteReader();
            var rows = new List<object[]>();
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }
            return rows;
        }
    }
}
