using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Data.DatasetManager.IncrementalUpdate.Service;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using Npgsql;
using Xunit;

namespace DataExtraction.Tests
{
    /// <summary>
    /// A dataset defined over a PostgreSQL table: the dataset manager writes its SQL through the
    /// provider and runs it.
    /// </summary>
    public class DatasetManagerTests
    {
        private const string PgServer = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";

        private const string Table = "[public].[orders](pg)";

        private static DatasetManager Manager()
            => new DatasetManager(new DataProviderManager(new DataProviderManagerFactory(new ProvidersConfig(), new ProxyProvider(), null),
                new DataExtractionConfig { StorageType = "postgres", ConnectionString = PgServer }, null));

        private static DataSetDocument OrdersDataset(params DataSetField[] fields) => new DataSetDocument
        {
            Name = "orders",
            Fields = fields.ToList(),
            Query = new DataSetQuery
            {
                CommandType = CommandType.Model,
                CommandModel = new TableJoinQuery
                {
                    FirstTable = new TableQuery { Id = "t1", TableType = TableType.NativeTable, TableName = Table, DataSourceId = "pg", UnionType = UnionType.None },
                    JoinRelations = new List<JoinQuery>()
                }
            }
        };

        private static void WithOrders(Action<DataSourceInfo> test)
        {
            var db = "dsm_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            using (var admin = new NpgsqlConnection(PgServer)) { admin.Open(); new NpgsqlCommand($"create database {db}", admin).ExecuteNonQuery(); }
            var cs = $"{PgServer};Database={db}";
            try
            {
                using (var c = new NpgsqlConnection(cs))
                {
                    c.Open();
                    new NpgsqlCommand("create table orders(id int, region varchar(20), amount int); insert into orders values (1,'north',10),(2,'south',5),(3,'north',7)", c).ExecuteNonQuery();
                }
                test(new DataSourceInfo { Id = "pg", Name = "pg", Provider = "Postgres", ConnectionString = cs });
            }
            finally
            {
                NpgsqlConnection.ClearAllPools();
                using var admin = new NpgsqlConnection(PgServer);
                admin.Open();
                new NpgsqlCommand($"drop database if exists {db} with (force)", admin).ExecuteNonQuery();
            }
        }

        [Fact]
        public void Sql_for_a_dataset_is_built_over_the_provider_and_runs()
        {
            WithOrders(source =>
            {
                var doc = OrdersDataset(
                    new DataSetField { Name = "region", DataField = "region", TableName = Table, FieldType = "Normal" },
                    new DataSetField { Name = "amount", DataField = "amount", TableName = Table, FieldType = "Normal" });
                var parameter = new FennetixQueryParameter { DataSetDocument = doc, DataSourceInfos = new List<DataSourceInfo> { source } };
                var manager = Manager();

                manager.GenerateSqlCommand(parameter);
                Assert.Equal(CommandType.Sql, doc.Query.CommandType);
                Assert.Equal("SELECT \"region\",\"amount\" FROM \"public\".\"orders\"", doc.Query.CommandText.Trim());

                var (result, cleanUp) = manager.QueryData(parameter, null);
                try
                {
                    Assert.Equal(new[] { "region", "amount" }, result.GetColumns().Select(c => c.ColumnName));
                    var rows = result.GetRows().Select(r => r.ToArray()).ToList();
                    Assert.Equal(3, rows.Count);
                    Assert.Equal(22, rows.Sum(r => Convert.ToInt32(r[1])));
                }
                finally { cleanUp.Release(); }
            });
        }

        /// <summary>
        /// A SQL parameter takes its value from the caller when the document leaves it empty; with
        /// no value from anywhere the query is refused before it runs.
        /// </summary>
        [Fact]
        public void Sql_parameter_without_a_value_from_anywhere_is_refused()
        {
            WithOrders(source =>
            {
                FennetixQueryParameter Query(Dictionary<string, object> values)
                {
                    var doc = OrdersDataset(new DataSetField { Name = "region", DataField = "region", TableName = Table, FieldType = "Normal" });
                    doc.Query.CommandType = CommandType.Sql;
                    doc.Query.CommandText = "select region from orders where amount > @min";
                    doc.Query.SqlParameters = new List<DataSetQueryValue> { new DataSetQueryValue { ParameterIdentifier = "min", ParameterName = "@min" } };
                    return new FennetixQueryParameter { DataSetDocument = doc, DataSourceInfos = new List<DataSourceInfo> { source }, Parameters = values, OptimizeSql = false };
                }
                var manager = Manager();

                var (result, cleanUp) = manager.QueryData(Query(new Dictionary<string, object> { ["min"] = 6 }), null);
                try
                {
                    Assert.Equal(new[] { "north", "north" }, result.GetRows().Select(r => (string)r.First()));
                }
                finally { cleanUp.Release(); }

                Assert.Throws<ArgumentException>(() => manager.QueryData(Query(null), null));
            });
        }

        /// <summary>
        /// When one table of a model fails to load, the connection of a table that loaded is
        /// closed before the failure reaches the caller.
        /// </summary>
        [Fact]
        public void Model_table_that_fails_to_load_closes_the_connections_of_the_tables_that_loaded()
        {
            WithOrders(source =>
            {
                source.ConnectionString += ";Pooling=false";
                var db = new NpgsqlConnectionStringBuilder(source.ConnectionString).Database;
                var doc = OrdersDataset(new DataSetField { Name = "region", DataField = "region", TableName = Table, FieldType = "Normal" });
                var model = doc.Query.CommandModel;
                model.FirstTable.Sql = "select id, region from orders";
                model.FirstTable.Parameters = new List<DataSetQueryValue>();
                model.JoinRelations.Add(new JoinQuery
                {
                    JoinType = "inner",
                    RightTable = new TableQuery { Id = "t2", TableType = TableType.NativeTable, TableName = "[public].[missing](pg)", DataSourceId = "pg", UnionType = UnionType.None, Sql = "select id from missing", Parameters = new List<DataSetQueryValue>() },
                    Conditions = new List<JoinCondition>()
                });
                var parameter = new FennetixQueryParameter { DataSetDocument = doc, DataSourceInfos = new List<DataSourceInfo> { source }, OptimizeSql = false };

                Assert.ThrowsAny<Exception>(() => Manager().QueryData(parameter, null));

                NpgsqlConnection.ClearAllPools(); // the test's own connection that made the table
                long open = -1;
                using var admin = new NpgsqlConnection(PgServer);
                admin.Open();
                for (var i = 0; i < 50 && open != 0; i++, System.Threading.Thread.Sleep(100))
                    open = (long)new NpgsqlCommand($"select count(*) from pg_stat_activity where datname = '{db}'", admin).ExecuteScalar();
                Assert.Equal(0, open);
            });
        }

        /// <summary>
        /// Rows read for an incremental update fold each row's context value into the offset, with
        /// a value type that differs from the accumulated one.
        /// </summary>
        [Fact]
        public void Rows_read_for_an_incremental_update_fold_their_context_value()
        {
            var provider = GenericContextValueProviderFactory.Create<int, long>(b => b
                .SetValueExtractor(row => (int)row[0])
                .SetAccumulator((sum, value) => sum + value));
            var converter = new EnumerableConverter(new List<object[]> { new object[] { 3, "a" }, new object[] { 4, null } }, provider, 2);

            Assert.Equal(2, converter.Cast<object[]>().Count());
            Assert.Equal(2, converter.GetCount());
            Assert.Equal(7L, converter.GetContexOffset());
            Assert.Equal(new[] { false, true }, converter.GetColumnNullValueStatistics());
        }
    }
}
