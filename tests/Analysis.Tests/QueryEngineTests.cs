using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Builder;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DQL;
using GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Npgsql;
using Xunit;

namespace Analysis.Tests
{
    /// <summary>
    /// DQL text (058) and pivot query tables run by the execution engine (059) over a model of two
    /// PostgreSQL tables joined by a relation.
    /// </summary>
    public partial class QueryEngineTests : IDisposable
    {
        private const string Server = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
        private readonly string _database = "query_engine_tests_" + Guid.NewGuid().ToString("N");
        private readonly string _connectionString;
        private readonly AnalysisModelContext _context;

        public QueryEngineTests()
        {
            using (var admin = new NpgsqlConnection(Server + ";Database=postgres"))
            {
                admin.Open();
                using var create = new NpgsqlCommand($"CREATE DATABASE {_database}", admin);
                create.ExecuteNonQuery();
            }
            _connectionString = $"{Server};Database={_database}";
            using (var connection = new NpgsqlConnection(_connectionString))
            {
                connection.Open();
                using var command = new NpgsqlCommand(
                    "CREATE TABLE shops (id int PRIMARY KEY, city text);" +
                    "CREATE TABLE sales (id int PRIMARY KEY, shop_id int REFERENCES shops(id), amount numeric(10,2));" +
                    "INSERT INTO shops VALUES (1,'Oslo'),(2,'Bergen'),(3,'Oslo');" +
                    "INSERT INTO sales VALUES (1,1,10),(2,2,4),(3,3,6),(4,2,9),(5,1,2)", connection);
                command.ExecuteNonQuery();
            }

            var model = ModelBuilderFactory.GetModelBuilder()
                .UseEmbeddedDatasource(new EmbeddedDataSource { Provider = "Postgres", ConnectionString = _connectionString })
                .AddEntity("shops", e => e.SetBinding("\"public\".\"shops\"", EntityBindingType.Native)
                    .AddAttribute("id", a => a.SetBinding("\"id\"", AttributeBindingType.Native).SetDataType(AttributeLogicalDataType.Numeric).SetCLRDataType("System.Decimal").IsUnique(true))
                    .AddAttribute("city", a => a.SetBinding("\"city\"", AttributeBindingType.Native).SetDataType(AttributeLogicalDataType.Text).SetCLRDataType("System.String")))
                .AddEntity("sales", e => e.SetBinding("\"public\".\"sales\"", EntityBindingType.Native)
                    .AddAttribute("id", a => a.SetBinding("\"id\"", AttributeBindingType.Native).SetDataType(AttributeLogicalDataType.Numeric).SetCLRDataType("System.Decimal").IsUnique(true))
                    .AddAttribute("shop_id", a => a.SetBinding("\"shop_id\"", AttributeBindingType.Native).SetDataType(AttributeLogicalDataType.Numeric).SetCLRDataType("System.Decimal"))
                    .AddAttribute("amount", a => a.SetBinding("\"amount\"", AttributeBindingType.Native).SetDataType(AttributeLogicalDataType.Numeric).SetCLRDataType("System.Decimal")))
                .AddRelation("shop", r => r.SetRelationType(RelationType.MultiToOne)
                    .SetSource(m => m.Entities.Single(x => x.Name == "sales"), x => x.FindAttributeByName("shop_id"))
                    .SetTarget(m => m.Entities.Single(x => x.Name == "shops"), x => x.FindAttributeByName("id")))
                .Build();
            _context = new AnalysisModelContext(model, ModelHelper.CreatePathFinder(model.Model));
        }

        public void Dispose()
        {
            NpgsqlConnection.ClearAllPools();
            using var admin = new NpgsqlConnection(Server + ";Database=postgres");
            admin.Open();
            using var drop = new NpgsqlCommand($"DROP DATABASE IF EXISTS {_database} WITH (FORCE)", admin);
            drop.ExecuteNonQuery();
        }

        private List<object[]> Query(string sql, IEnumerable<IQueryParameter> parameters = null)
        {
            using var connection = new NpgsqlConnection(_connectionString);
            connection.Open();
            using var command = new NpgsqlCommand(sql, connection);
            foreach (var parameter in parameters ?? Enumerable.Empty<IQueryParameter>())
                command.Parameters.AddWithValue(parameter.Name, parameter.Value);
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

        [Fact]
        public void DqlQuery_OverModel_BuildsSqlThatRunsOnPostgres()
        {
            var statement = QueryParser.ParseQuery(
                "FROM [sales] SELECT [shops].[city], Sum([sales].[amount]) AS total " +
                "WHERE [sales].[amount] > 3 GROUP BY [shops].[city] ORDER BY [shops].[city] DESC",
                AttributeMode.TableAttribute).Single();

            var result = new QueryModelActuator(_context).BuildQueryModel(statement);

            Assert.Equal(new[] { ("Oslo", 16m), ("Bergen", 13m) }, Query(result.Query).Select(r => ((string)r[0], Convert.ToDecimal(r[1]))));
            Assert.Equal(new[] { "sales", "shops" }, result.Entities);

            // Written as paths from the base entity (the parser's default), the same query
            // limited to one row.
            statement = QueryParser.ParseQuery("FROM [sales] SELECT LIMIT 1 [shop].[city], Sum([amount]) AS total ORDER BY [shop].[city]").Single();
            result = new QueryModelActuator(_context).BuildQueryModel(statement);
            Assert.Equal(new[] { ("Bergen", 13m) }, Query(result.Query).Select(r => ((string)r[0], Convert.ToDecimal(r[1]))));

            // A global filter on a related entity applies to the statement too.
            var actuator = new QueryModelActuator(_context);
            actuator.SetGlobalFilter(ExpressionItem.CreateBinaryOperator("<>", new ExpressionItem("shops.city", ExpressionType.Attribute), new ExpressionItem("Bergen", ExpressionType.Constant)), null);
            result = actuator.BuildQueryModel(QueryParser.ParseQuery("FROM [sales] SELECT Sum([amount]) AS total").Single());
            Assert.Equal(18m, Convert.ToDecimal(Query(result.Query).Single()[0]));
        }

        [Fact]
        public void DqlQuery_OrderedByMeasureThenDimension_KeepsTheSortListOrder()
        {
            // The measure is listed first in ORDER BY, though the tree meets the city first.
            var statement = QueryParser.ParseQuery(
                "FROM [sales] SELECT [shops].[city], Sum([sales].[amount]) AS total " +
                "GROUP BY [shops].[city] ORDER BY Sum([sales].[amount]) DESC, [shops].[city]",
                AttributeMode.TableAttribute).Single();

            var result = new QueryModelActuator(_context).BuildQueryModel(statement);

            Assert.Equal(new[] { ("Oslo", 18m), ("Bergen", 13m) }, Query(result.Query).Select(r => ((string)r[0], Convert.ToDecimal(r[1]))));
        }

        [Fact]
        public void DqlQuery_WithoutFrom_IsRejected()
        {
            // The parser recovers past text that starts no statement, and a script with no
            // statement is refused.
            var error = Assert.Throws<InvalidOperationException>(() => QueryParser.ParseQuery("SELECT [sales].[amount]").ToList());
            Assert.Equal("seq", error.Message);
        }

        [Fact]
        public void PivotQuery_MeasuresInQueryContexts_RunAsJoinedSubqueries()
        {
            const string json =
                "{ \"pivots\": [ { \"id\": \"p1\", \"dimensions\": [ { \"column\": { \"tableName\": \"shops\", \"columnId\": \"city\" } } ]," +
                "  \"values\": [ { \"aggregationType\": \"sum\", \"column\": { \"tableName\": \"sales\", \"columnId\": \"amount\" } } ] } ], \"tables\": [] }";
            var pivot = new JsonQueryModelBuilder(_context).Build(json, new ExtensionInfo()).Single();

            var result = new QueryModelActuator(_context).BuildQueryModel(pivot.Table);

            // City, its place in the city order, and its total.
            var rows = Query(result.Query, result.Parameters).Select(r => ((string)r[0], Convert.ToInt64(r[1]), Convert.ToDecimal(r[2]))).OrderBy(r => r.Item2);
            Assert.Equal(new[] { ("Bergen", 1L, 13m), ("Oslo", 2L, 18m) }, rows);
            Assert.Equal(new[] { "shops", "sales" }, result.Entities);

            // A DAX measure is evaluated on the model, grouped by the rows it is joined to.
            var table = new GcDaxEngine(_context).Build(DaxParser.ParseQueryStatement("EVALUATE SUMMARIZECOLUMNS('shops'[city], \"total\", SUM('sales'[amount])) ORDER BY 'shops'[city]"));
            result = new QueryModelActuator(_context).BuildQueryModel(table);
            Assert.Equal(new[] { ("Bergen", 13m), ("Oslo", 18m) }, Query(result.Query).Select(r => ((string)r[0], Convert.ToDecimal(r[1]))));

            // A measure by context transition is joined to the row of the column it groups by, renamed or not.
            table = new GcDaxEngine(_context).Build(DaxParser.ParseQueryStatement("EVALUATE SELECTCOLUMNS('sales', \"id\", [id], \"total\", CALCULATE(SUM('sales'[amount])))"));
            result = new QueryModelActuator(_context).BuildQueryModel(table);
            Assert.Equal(Query("SELECT id, amount FROM sales ORDER BY id").Select(r => (Convert.ToDecimal(r[0]), Convert.ToDecimal(r[1]))),
                Query(result.Query).Select(r => (Convert.ToDecimal(r[0]), Convert.ToDecimal(r[1]))).OrderBy(r => r.Item1));
        }

        [Fact]
        public void DaxQuery_UnaryMinusAndNegation_Build()
        {
            var table = new GcDaxEngine(_context).Build(DaxParser.ParseQueryStatement("EVALUATE FILTER('sales', -'sales'[amount] < -5 && !('sales'[amount] > 9))"));
            var result = new QueryModelActuator(_context).BuildQueryModel(table);
            Assert.Equal(new[] { 3m, 4m }, Query(result.Query).Select(r => Convert.ToDecimal(r[0])).OrderBy(id => id));
        }

        private sealed class EmbeddedDataSource : IEmbeddedDataSource
        {
            public string Provider { get; set; }
            public string DatabaseVersion { get; set; }
            public string ConnectionString { get; set; }
        }
    }
}
