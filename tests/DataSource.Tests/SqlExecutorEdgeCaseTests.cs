using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;
using Npgsql;
using Xunit;

namespace DataSource.Tests
{
    /// <summary>
    /// Rows fetched from a local PostgreSQL database (one row without a category), then
    /// queried through MemorySqlExecutor.
    /// </summary>
    public class SqlExecutorEdgeCaseTests : IDisposable
    {
        private const string Server = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
        private readonly string _database = "ds_edge_" + Guid.NewGuid().ToString("N");
        private readonly SourceTable _items;

        public SqlExecutorEdgeCaseTests()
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
                "CREATE TABLE items (id int, name text, cat text, qty int);" +
                "INSERT INTO items VALUES (1,'bolt','hw',10),(2,'nut','hw',4),(3,'glue',NULL,2),(4,'oil','chem',7)", connection))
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

        private List<object[]> Query(string sql, IEnumerable<DbParameter> parameters = null)
        {
            var statement = (SelectStatement)new GcSqlParser().Parse(sql);
            var result = new MemorySqlExecutor(new[] { _items }).Execute(statement, parameters ?? Array.Empty<DbParameter>());
            return result.GetRows().Select(r => r.ToArray()).ToList();
        }

        [Fact]
        public async Task CategoryWithZeroStepEnds()
        {
            var query = Task.Run(() => (
                Query("SELECT Category(qty, 'IncludeLeft_ExcludeRight', 'None', 0, 10, 0) FROM items"),
                Query("SELECT Category(qty, 'ExcludeLeft_IncludeRight', 'None', 0, 10, 0) FROM items")));

            Assert.True(await Task.WhenAny(query, Task.Delay(TimeSpan.FromSeconds(30))) == query, "Category with a step of 0 did not finish");
            var (leftClosed, rightClosed) = await query;
            Assert.Equal(4, leftClosed.Count);
            Assert.Equal(4, rightClosed.Count);
        }

        [Fact]
        public void MaxAndMinOfAConstantGiveTheConstant()
        {
            var rows = Query("SELECT MAX(1) AS hi, MIN(1) AS lo FROM items");

            Assert.Equal(1, Convert.ToInt32(rows.Single()[0]));
            Assert.Equal(1, Convert.ToInt32(rows.Single()[1]));
        }

        [Fact]
        public void CountDistinctSkipsNulls()
        {
            var rows = Query("SELECT COUNT(DISTINCT cat) AS n FROM items");

            Assert.Equal(2, Convert.ToInt32(rows.Single()[0]));
        }

        [Fact]
        public void NullParameterValueMatchesNoRow()
        {
            var rows = Query("SELECT name FROM items WHERE qty > @minQty", new DbParameter[] { new NpgsqlParameter("@minQty", null) });
            var statement = (SelectStatement)new GcSqlParser().Parse("SELECT name FROM items WHERE qty > @minQty");
            var fromDictionary = new MemorySqlExecutor(new[] { _items }).Execute(statement, new Dictionary<string, object> { ["@minQty"] = null });

            Assert.Empty(rows);
            Assert.Empty(fromDictionary.GetRows());
        }
    }
}
