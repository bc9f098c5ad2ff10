using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using Npgsql;
using Xunit;

namespace DataSource.Tests
{
    /// <summary>
    /// Rows fetched from a local PostgreSQL database, then queried through the data-source core:
    /// GcSqlParser → MemorySqlExecutor over SourceTable.LoadFromReader.
    /// </summary>
    public class SqlExecutorTests : IDisposable
    {
        private const string Server = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
        private readonly string _database = "ds_tests_" + Guid.NewGuid().ToString("N");
        private readonly SourceTable _items;

        public SqlExecutorTests()
        {
            using (var admin = new NpgsqlConnection(Server + ";Database=postgres"))
            {
                admin.Open();
                using var create = new NpgsqlCommand($"CREATE DATABASE {_database}", admin);
                create.ExecuteNonQuery();
            }
            using var connection = new NpgsqlConnection($"{Server};Database={_database}");
            connection.Open();
            using (var setup = new NpgsqlCommand(
                "CREATE TABLE items (id int, name text, cat text, qty int, price numeric(10,2));" +
                "INSERT INTO items VALUES (1,'bolt','hw',10,0.50),(2,'nut','hw',4,0.25),(3,'glue','chem',2,3.00),(4,'oil','chem',7,2.00)", connection))
            {
                setup.ExecuteNonQuery();
            }
            using var select = new NpgsqlCommand("SELECT * FROM items", connection);
            using var reader = select.ExecuteReader();
            _items = SourceTable.LoadFromReader(reader, "items", null);
        }

        public void Dispose()
        {
            NpgsqlConnection.ClearAllPools();
            using var admin = new NpgsqlConnection(Server + ";Database=postgres");
            admin.Open();
            using var drop = new NpgsqlCommand($"DROP DATABASE IF EXISTS {_database} WITH (FORCE)", admin);
            drop.ExecuteNonQuery();
        }

        private List<object[]> Query(string sql, Dictionary<string, object> parameters = null)
        {
            var statement = (SelectStatement)new GcSqlParser().Parse(sql);
            var result = new MemorySqlExecutor(new[] { _items }).Execute(statement, parameters ?? new Dictionary<string, object>());
            return result.GetRows().Select(r => r.ToArray()).ToList();
        }

        [Fact]
        public void QueryWithParameterFiltersFetchedRows()
        {
            var rows = Query("SELECT name FROM items WHERE qty >= @minQty ORDER BY name", new Dictionary<string, object> { ["@minQty"] = 5 });

            Assert.Equal(new[] { "bolt", "oil" }, rows.Select(r => (string)r[0]));
        }

        [Fact]
        public void GroupByComputesExpressionAndAggregates()
        {
            var rows = Query("SELECT cat, SUM(qty * price) AS total, COUNT(*) AS n FROM items GROUP BY cat ORDER BY cat DESC");

            Assert.Equal(2, rows.Count);
            Assert.Equal("hw", rows[0][0]);
            Assert.Equal(6.00m, Convert.ToDecimal(rows[0][1]));
            Assert.Equal(2, Convert.ToInt32(rows[0][2]));
            Assert.Equal("chem", rows[1][0]);
            Assert.Equal(20.00m, Convert.ToDecimal(rows[1][1]));
        }

        [Fact]
        public void RuleViolationsGiveTheirErrorCodes()
        {
            var unknownColumn = Assert.Throws<GcException>(() => Query("SELECT nosuch FROM items"));
            Assert.Equal(GcErrorCode.E_80001, unknownColumn.ErrorCode);

            var missingParameter = Assert.Throws<GcException>(() => Query("SELECT name FROM items WHERE qty > @missing"));
            Assert.Equal(GcErrorCode.SQL_ERROR_CUSTOM_PARAMETER_NAME_NOT_FOUND, missingParameter.ErrorCode);

            var badSyntax = Assert.Throws<GcException>(() => Query("SELECT name FROM items WHERE"));
            Assert.Equal(GcErrorCode.InvalidSQL, badSyntax.ErrorCode);
        }
    }
}
