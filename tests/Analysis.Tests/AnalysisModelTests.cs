using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Builder;
using GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions.LocalEntity;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.Analysis.Modeling.Serialization;
using GrapeCity.Enterprise.AnalysisModel.ProviderInfo;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Npgsql;
using Xunit;
using QueryDataType = GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions.DataType;

namespace Analysis.Tests
{
    /// <summary>
    /// An analysis model auto-mapped from a small PostgreSQL schema (050), read through the query
    /// adapter (055) with the PostgreSQL dialect (064), whose SQL runs on the same database.
    /// </summary>
    public class AnalysisModelTests : IDisposable
    {
        private const string Server = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
        private readonly string _database = "analysis_tests_" + Guid.NewGuid().ToString("N");
        private readonly string _connectionString;

        public AnalysisModelTests()
        {
            using (var admin = new NpgsqlConnection(Server + ";Database=postgres"))
            {
                admin.Open();
                using var create = new NpgsqlCommand($"CREATE DATABASE {_database}", admin);
                create.ExecuteNonQuery();
            }
            _connectionString = $"{Server};Database={_database}";
            Execute("CREATE TABLE customers (id int PRIMARY KEY, name text NOT NULL, region text);" +
                    "CREATE TABLE orders (id int PRIMARY KEY, customer_id int NOT NULL REFERENCES customers(id), amount numeric(10,2), ordered_at timestamp);" +
                    "INSERT INTO customers VALUES (1,'Ann','North'),(2,'Bob','South'),(3,'Cid','North');" +
                    "INSERT INTO orders VALUES (1,1,10.50,'2024-01-02'),(2,1,4.50,'2024-02-03'),(3,2,7.00,'2024-02-04'),(4,3,1.25,'2024-03-05')");
        }

        public void Dispose()
        {
            NpgsqlConnection.ClearAllPools();
            using var admin = new NpgsqlConnection(Server + ";Database=postgres");
            admin.Open();
            using var drop = new NpgsqlCommand($"DROP DATABASE IF EXISTS {_database} WITH (FORCE)", admin);
            drop.ExecuteNonQuery();
        }

        private void Execute(string sql)
        {
            using var connection = new NpgsqlConnection(_connectionString);
            connection.Open();
            using var command = new NpgsqlCommand(sql, connection);
            command.ExecuteNonQuery();
        }

        private List<object[]> Query(string sql)
        {
            using var connection = new NpgsqlConnection(_connectionString);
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

        private IDataAnalysisModel MapModel()
        {
            var resolver = new PostgresSchemaResolver(_connectionString);
            var builder = ModelBuilderFactory.GetAutoModelBuilder(resolver, resolver);
            return builder.MapToModel(new TestDataSource(new TestEmbeddedDataSource { Provider = "Postgres", ConnectionString = _connectionString }));
        }

        [Fact]
        public void AutoMapping_BuildsEntitiesAndForeignKeyRelation_AndRoundTripsThroughJson()
        {
            var model = MapModel();

            Assert.Equal(new[] { "customers", "orders" }, model.Model.Entities.Select(e => e.Name).OrderBy(n => n));
            var relation = Assert.Single(model.Model.Relations);
            Assert.Equal(RelationType.MultiToOne, relation.Type);
            Assert.False(relation.IsInactive);
            Assert.Equal("orders", relation.GetSourceEntity().Name);
            Assert.Equal("customers", relation.GetTargetEntity().Name);
            var amount = model.Model.Entities.Single(e => e.Name == "orders").FindAttributeByName("amount");
            Assert.Equal(AttributeLogicalDataType.Numeric, amount.DataType);

            var copy = DataAnalysisModelSerializer.Deserialize(model.SerializeToJson());
            Assert.Equal("\"public\".\"orders\"", copy.Model.Entities.Single(e => e.Name == "orders").Binding);
            Assert.Equal(relation.Id, Assert.Single(copy.Model.Relations).Id);
            Assert.Equal(_connectionString, ((IEmbeddedDataSource)copy.DataSource).ConnectionString);
        }

        [Fact]
        public void Deserialize_RelationToUnknownAttribute_FailsWithIntegrityError()
        {
            var json = DataAnalysisModelSerializer.ToJObject(MapModel());
            json["Model"]["Relations"][0]["TargetAttributes"][0] = "no-such-attribute";

            var error = Assert.Throws<IntegrityValidationException>(() => DataAnalysisModelSerializer.FromJObject(json));
            Assert.Equal(96040, error.ErrorCode);
            Assert.Contains("no-such-attribute", error.Message);
        }

        [Fact]
        public void Serialize_ReferencedSourceWithoutVersion_RoundTripsWithNullVersion()
        {
            var model = ModelBuilderFactory.GetModelBuilder()
                .UseReferencedDatasource(new TestReferencedDataSource { DocumentId = "doc1" })
                .AddEntity("customers", e => e.SetBinding("\"public\".\"customers\"", EntityBindingType.Native)
                    .AddAttribute("id", a => a.SetBinding("\"id\"", AttributeBindingType.Native).SetDataType(AttributeLogicalDataType.Numeric).SetCLRDataType("System.Int32").IsUnique(true)))
                .Build();

            var copy = (IReferencedDatasource)DataAnalysisModelSerializer.Deserialize(DataAnalysisModelSerializer.Serialize(model)).DataSource;

            Assert.Equal("doc1", copy.DocumentId);
            Assert.Null(copy.DocumentVersion);
        }

        [Fact]
        public void ModelContext_JoinsOrdersToCustomers_AndSecurityFilterGetsTypedParameters()
        {
            var model = MapModel();
            var context = new AnalysisModelContext(model, ModelHelper.CreatePathFinder(model.Model));

            Assert.Equal("Postgres", context.Provider);
            var orders = context.GetEntity("orders");
            Assert.Equal("public", orders.DbSchemaName);
            Assert.Equal("orders", orders.DbTableName);
            Assert.Equal(QueryDataType.Number, orders.GetAttribute("amount").DataType);
            var path = context.GetPath("orders", "customers");
            var join = Assert.Single(path);
            Assert.Equal("customer_id", Assert.Single(join.SourceAttributes).DbColumnName);
            Assert.Equal(new[] { Assert.Single(model.Model.Relations).Name, "region" }, context.GetPath("orders", "customers", "region"));

            var region = model.Model.Entities.Single(e => e.Name == "customers").FindAttributeByName("region");
            var rule = new TestSecurityFilter { Id = "f1", Name = "own regions", SourceAttribute = region, Operator = SecurityFilterOperator.In, ContextPropertyName = "regions", ContextType = SecurityFilterContextType.User };
            var builder = new SecurityFilterBuilder(context);
            var filters = builder.Build(new[] { rule }, new TestContextValues());

            var filter = filters["customers"].Filter;
            Assert.Equal("In(customers.region,SP0,SP1)", filter.ToString());
            Assert.Equal(new object[] { "North", "West" }, builder.Parameters.Parameters.Select(p => p.Value));
            Assert.All(builder.Parameters.Parameters, p => Assert.Equal(QueryDataType.String, p.DataType));
            Assert.Equal("@SP0", builder.Parameters.Parameters[0].GetParameterName(SyntaxProviderFactory.GetSyntaxProvider(context.Provider)));
        }

        [Fact]
        public void PostgresDialect_LocalEntityAndPagingSql_RunOnPostgres()
        {
            var syntax = SyntaxProviderFactory.GetSyntaxProvider("postgres");
            var generator = syntax.LocalEntityGenerator;
            var entity = new LocalEntityImpl
            {
                Id = "budget",
                Binding = "packet1",
                Attributes = new List<ILocalAttribute>
                {
                    new LocalAttributeImpl { Name = "Region", Binding = "region", CLRDataTypeName = "System.String" },
                    new LocalAttributeImpl { Name = "Target", Binding = "target", CLRDataTypeName = "System.Double" },
                }
            };
            var packet = new LocalDataPacketImpl { Id = "packet1", EntityId = "budget", Data = new[] { new[] { "North", "12.5" }, new[] { "O'Hara", " " } } };

            var sql = generator.PretreatmentSql(new[] { entity }, new[] { packet })
                + syntax.LimitOffset(new QueryInfo(generator.QueryTextSql(entity), null), new[] { new SortDataField("region", true) }, 1, 1).Query;

            using var connection = new NpgsqlConnection(_connectionString);
            connection.Open();
            using var command = new NpgsqlCommand(sql, connection);
            using var reader = command.ExecuteReader();
            Assert.True(reader.Read());
            Assert.Equal("O'Hara", reader.GetString(0));
            Assert.True(reader.IsDBNull(1));
            Assert.False(reader.Read());
        }

        [Fact]
        public void PostgresDialect_LocalEntityWithNoRows_RunsOnPostgres()
        {
            var syntax = SyntaxProviderFactory.GetSyntaxProvider("postgres");
            var generator = syntax.LocalEntityGenerator;
            var entity = new LocalEntityImpl
            {
                Id = "empty_budget",
                Binding = "packet2",
                Attributes = new List<ILocalAttribute> { new LocalAttributeImpl { Name = "Region", Binding = "region", CLRDataTypeName = "System.String" } }
            };
            var packet = new LocalDataPacketImpl { Id = "packet2", EntityId = "empty_budget", Data = new string[0][] };

            using var connection = new NpgsqlConnection(_connectionString);
            connection.Open();
            using var command = new NpgsqlCommand(generator.PretreatmentSql(new[] { entity }, new[] { packet }) + generator.QueryTextSql(entity), connection);
            using var reader = command.ExecuteReader();
            Assert.False(reader.Read());
        }

        [Fact]
        public void SyntaxProviderFactory_UnknownProvider_IsNotSupported()
        {
            var error = Assert.Throws<NotSupportedException>(() => SyntaxProviderFactory.GetSyntaxProvider("Paradox"));
            Assert.Contains("Paradox", error.Message);
        }

        [Fact]
        public void PostgresFunctionFormatter_DateDiffAndWindowSql_RunOnPostgres()
        {
            var f = SyntaxProviderFactory.GetSyntaxProvider("Postgres").FunctionFormatter;
            var months = f.FormatDateDiff("'MONTH'", "MIN(ordered_at)", "MAX(ordered_at)");
            var running = f.FormatOver(new[] { f.FormatSum("amount"), f.FormatOrderBy(new[] { "id" }), f.FormatRows(new[] { f.FormatWinowFrame(new[] { "1" }), f.FormatWinowFrame(new[] { "0" }) }) });

            var rows = Query($"SELECT {months} FROM orders");
            Assert.Equal(2m, Convert.ToDecimal(rows.Single()[0]));
            rows = Query($"SELECT id, {running} FROM orders ORDER BY id");
            Assert.Equal(new[] { 10.50m, 15.00m, 22.00m, 23.25m }, rows.Select(r => Convert.ToDecimal(r[1])));
        }

        [Fact]
        public void QueryTable_OverModel_BuildsSqlThatRunsOnPostgres()
        {
            var model = MapModel();
            var context = new AnalysisModelContext(model, ModelHelper.CreatePathFinder(model.Model));
            var table = new AttributeQueryTable("orders");
            table.AddColumn(new AttributeColumn("customers.region", "region"));
            table.AddColumn(new CalculatedColumn(new ExpressionItem("Sum", ExpressionType.Function, new[] { new ExpressionItem("orders.amount", ExpressionType.Attribute) }), null, "total"));
            table.SetFilterContext(new FilterContext(ExpressionItem.CreateBinaryOperator(">=", new ExpressionItem("orders.amount", ExpressionType.Attribute), new ExpressionItem(5, ExpressionType.Constant))));

            var result = new QueryModelActuator(context).BuildQueryModel(table);

            var rows = Query(result.Query).ToDictionary(r => (string)r[0], r => Convert.ToDecimal(r[1]));
            Assert.Equal(new Dictionary<string, decimal> { ["North"] = 10.50m, ["South"] = 7.00m }, rows);
            Assert.Equal(new[] { "region", "total" }, result.DataFields.Select(f => f.Name));
            Assert.Contains("customers", result.Entities);
        }

        [Fact]
        public void QueryTable_UnknownFunction_FailsCompilation()
        {
            var model = MapModel();
            var context = new AnalysisModelContext(model, ModelHelper.CreatePathFinder(model.Model));
            var table = new AttributeQueryTable("orders");
            table.AddColumn(new CalculatedColumn(new ExpressionItem("Median", ExpressionType.Function, new[] { new ExpressionItem("orders.amount", ExpressionType.Attribute) }), null, "middle"));

            var error = Assert.Throws<CompilationException>(() => new QueryModelActuator(context).BuildQueryModel(table));
            Assert.Equal("Function 'Median' is not supported.", error.Message);
        }

        [Fact]
        public void QueryTable_SubstringOfWindowValue_Compiles_AndNullTextFails()
        {
            var model = MapModel();
            var context = new AnalysisModelContext(model, ModelHelper.CreatePathFinder(model.Model));
            var region = new ExpressionItem("customers.region", ExpressionType.Attribute);
            ExpressionItem Substring(ExpressionItem text) => new ExpressionItem("Substring", ExpressionType.Function, text, new ExpressionItem(1, ExpressionType.Constant), new ExpressionItem(2, ExpressionType.Constant));
            var table = new AttributeQueryTable("customers");
            table.AddColumn(new AttributeColumn("customers.id", "id"));
            table.AddColumn(new CalculatedColumn(Substring(new ExpressionItem("Over", ExpressionType.Function,
                new ExpressionItem("FirstValue", ExpressionType.Function, region), new ExpressionItem("PartitionBy", ExpressionType.Function, region))), null, "head"));

            var result = new QueryModelActuator(context).BuildQueryModel(table);

            Assert.Equal(new[] { (1, "No"), (2, "So"), (3, "No") }, Query(result.Query).Select(r => (Convert.ToInt32(r[0]), (string)r[1])).OrderBy(r => r.Item1));

            table = new AttributeQueryTable("customers");
            table.AddColumn(new CalculatedColumn(Substring(ExpressionItem.Null), null, "head"));
            Assert.Throws<CompilationException>(() => new QueryModelActuator(context).BuildQueryModel(table));
        }

        [Fact]
        public void DaxQuery_OverModel_BuildsSqlThatRunsOnPostgres_AndUnknownTableFails()
        {
            var model = MapModel();
            var context = new AnalysisModelContext(model, ModelHelper.CreatePathFinder(model.Model));
            var statement = DaxParser.ParseQueryStatement(
                "EVALUATE CALCULATETABLE(SUMMARIZE('orders', 'customers'[region]), 'orders'[amount] >= 5) ORDER BY 'customers'[region] DESC");

            var table = new GcDaxEngine(context).Build(statement);
            var result = new QueryModelActuator(context).BuildQueryModel(table);

            Assert.Equal(new[] { "South", "North" }, Query(result.Query).Select(r => (string)r[0]));
            Assert.Equal(new[] { "customers.region" }, result.DataFields.Select(f => f.Name));

            var error = Assert.Throws<InvalidOperationException>(() => new GcDaxEngine(context).Build(DaxParser.ParseQueryStatement("EVALUATE VALUES('suppliers'[name])")));
            Assert.Contains("suppliers", error.Message);
        }

        [Fact]
        public void JsonRawQuery_OverModel_BuildsPagedSqlThatRunsOnPostgres()
        {
            var model = MapModel();
            var context = new AnalysisModelContext(model, ModelHelper.CreatePathFinder(model.Model));
            const string json =
                "{ \"pivots\": [], \"tables\": [ { \"id\": \"r1\", \"options\": { \"capacity\": 2, \"index\": 0 }," +
                "  \"dimensions\": [ { \"column\": { \"tableName\": \"orders\", \"columnId\": \"amount\" }, \"orderBy\": { \"type\": \"auto\", \"order\": \"descending\" } }," +
                "                    { \"column\": { \"tableName\": \"customers\", \"columnId\": \"name\" } } ]," +
                "  \"filters\": { \"type\": \"and\", \"items\": [ { \"itemType\": \"filter\", \"columns\": [ { \"tableName\": \"orders\", \"columnId\": \"amount\" } ], \"filterBy\": { \"type\": 21, \"range\": { \"min\": 5 } } } ] } } ] }";

            var raw = new JsonQueryModelBuilder(context).Build(json, new ExtensionInfo()).First(r => r.ModelId == "r1");
            var result = new QueryModelActuator(context).BuildQueryModel(raw.Table);

            using var connection = new NpgsqlConnection(_connectionString);
            connection.Open();
            using var command = new NpgsqlCommand(result.Query, connection);
            foreach (var parameter in result.Parameters)
                command.Parameters.AddWithValue(parameter.Name, parameter.Value);
            using var reader = command.ExecuteReader();
            var rows = new List<(decimal, string)>();
            while (reader.Read())
                rows.Add((reader.GetDecimal(0), reader.GetString(1)));
            Assert.Equal(new[] { (10.50m, "Ann"), (7.00m, "Bob") }, rows);
        }

        [Fact]
        public void JsonToDax_RawTable_GivesDaxThatTheEngineBuildsOverTheModel()
        {
            var model = MapModel();
            var context = new AnalysisModelContext(model, ModelHelper.CreatePathFinder(model.Model));
            const string json =
                "{ \"pivots\": [], \"tables\": [ { \"id\": \"r1\", \"options\": { \"capacity\": 0, \"index\": 0 }," +
                "  \"dimensions\": [ { \"column\": { \"tableName\": \"orders\", \"columnId\": \"amount\" } }, { \"column\": { \"tableName\": \"customers\", \"columnId\": \"name\" } } ] } ] }";

            var dax = Assert.Single(new JsonToDaxBuilder(context, 1000).Build(json, new Dictionary<string, object>())).ToDaxString();
            var table = new GcDaxEngine(context).Build(DaxParser.ParseQueryStatement(dax));

            Assert.Contains("SELECTCOLUMNS(", dax);
            Assert.Equal("orders", table.BaseEntity);
            Assert.Equal(new[] { "orders___amount", "customers___name" }, table.QueryColumns.Select(c => c.Name));
        }

        private sealed class TestContextValues : IContextValueProvider
        {
            public string[] GetUserContextValues(string name) => name == "regions" ? new[] { "North", "West" } : null;

            public string[] GetOrganizationContextValues(string name) => null;
        }

        private sealed class TestSecurityFilter : ISecurityFilter
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public IAttribute SourceAttribute { get; set; }
            public SecurityFilterOperator Operator { get; set; }
            public string ContextPropertyName { get; set; }
            public SecurityFilterContextType ContextType { get; set; }
        }

        private sealed class TestEmbeddedDataSource : IEmbeddedDataSource
        {
            public string Provider { get; set; }
            public string DatabaseVersion { get; set; }
            public string ConnectionString { get; set; }
        }

        private sealed class TestReferencedDataSource : IReferencedDatasource
        {
            public string DocumentId { get; set; }
            public int? DocumentVersion { get; set; }
        }

        private sealed class TestDataSource : IDataSource
        {
            public TestDataSource(ITypedDataSource underlying) => UnderlyingDataSource = underlying;
            public string Id => "ds1";
            public DataSourceType Type => DataSourceType.Embedded;
            public ITypedDataSource UnderlyingDataSource { get; }
            public T Read<T>() where T : class, ITypedDataSource => UnderlyingDataSource as T;
        }

        /// <summary>
        /// The host's schema and character resolvers, here read from PostgreSQL's catalog.
        /// </summary>
        private sealed class PostgresSchemaResolver : IDataSourceSchemaResolver, IDataSourceCharacterResolver, IDataSourceCharacter
        {
            private readonly string _connectionString;
            private readonly SyntaxProvider _syntax = SyntaxProviderFactory.GetSyntaxProvider("Postgres");

            public PostgresSchemaResolver(string connectionString) => _connectionString = connectionString;

            public IDataSourceCharacter Resolve(IDataSource datasource) => this;

            IDatasourceSchema IDataSourceSchemaResolver.Resolve(IDataSource datasource)
            {
                using var connection = new NpgsqlConnection(datasource.Read<IEmbeddedDataSource>().ConnectionString);
                connection.Open();
                var columns = new List<(string table, string column, string type, bool nullable, bool unique)>();
                using (var command = new NpgsqlCommand(
                    "SELECT c.table_name, c.column_name, c.data_type, c.is_nullable = 'YES', " +
                    " EXISTS (SELECT 1 FROM information_schema.key_column_usage k JOIN information_schema.table_constraints t ON t.constraint_name = k.constraint_name " +
                    "   WHERE t.constraint_type IN ('PRIMARY KEY','UNIQUE') AND k.table_name = c.table_name AND k.column_name = c.column_name) " +
                    "FROM information_schema.columns c WHERE c.table_schema = 'public' ORDER BY c.table_name, c.ordinal_position", connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        columns.Add((reader.GetString(0), reader.GetString(1), reader.GetString(2), reader.GetBoolean(3), reader.GetBoolean(4)));
                }
                var keys = new List<IForeignKey>();
                using (var command = new NpgsqlCommand(
                    "SELECT r.constraint_name, k.table_name, k.column_name, u.table_name, u.column_name " +
                    "FROM information_schema.referential_constraints r " +
                    "JOIN information_schema.key_column_usage k ON k.constraint_name = r.constraint_name " +
                    "JOIN information_schema.constraint_column_usage u ON u.constraint_name = r.constraint_name", connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        keys.Add(new ForeignKey { Name = reader.GetString(0), Schema = "public", ReferencingTable = reader.GetString(1), ReferencingColumn = reader.GetString(2), ReferencedSchema = "public", ReferencedTable = reader.GetString(3), ReferencedColumn = reader.GetString(4) });
                }
                var clrTypes = new Dictionary<string, Type> { ["integer"] = typeof(int), ["text"] = typeof(string), ["numeric"] = typeof(decimal), ["timestamp without time zone"] = typeof(DateTime) };
                return new Schema
                {
                    Provider = "Postgres",
                    ForeignKeys = keys,
                    Tables = columns.GroupBy(c => c.table).Select(g => (ITableSchema)new Table
                    {
                        Name = g.Key,
                        Schema = "public",
                        Columns = g.Select(c => (IColumnSchema)new Column { Name = c.column, DbDataType = clrTypes[c.type], IsNullable = c.nullable, IsUnique = c.unique }).ToList()
                    }).ToList()
                };
            }

            public string GetFullyQualifiedSchemaAndTableName(string schema, string table) => _syntax.Format(schema) + "." + _syntax.Format(table);

            public string GetFullyQualifiedName(string name) => _syntax.Format(name);

            public AttributeLogicalDataType InferLogicalDataType(Type dbDataType, string typeSupplement = null)
            {
                if (dbDataType == typeof(string)) return AttributeLogicalDataType.Text;
                if (dbDataType == typeof(DateTime)) return AttributeLogicalDataType.DateTime;
                return AttributeLogicalDataType.Numeric;
            }

            private sealed class Schema : IDatasourceSchema
            {
                public string Provider { get; set; }
                public IReadOnlyList<ITableSchema> Tables { get; set; }
                public IReadOnlyList<IForeignKey> ForeignKeys { get; set; }
            }

            private sealed class Table : ITableSchema
            {
                public string Name { get; set; }
                public string Schema { get; set; }
                public IReadOnlyList<IColumnSchema> Columns { get; set; }
            }

            private sealed class Column : IColumnSchema
            {
                public string Name { get; set; }
                public Type DbDataType { get; set; }
                public bool IsNullable { get; set; }
                public bool IsUnique { get; set; }
                public string TypeSupplement { get; set; }
            }

            private sealed class ForeignKey : IForeignKey
            {
                public string Name { get; set; }
                public string Schema { get; set; }
                public string ReferencingTable { get; set; }
                public string ReferencingColumn { get; set; }
                public string ReferencedSchema { get; set; }
                public string ReferencedTable { get; set; }
                public string ReferencedColumn { get; set; }
                public Cardinality Cardinality => Cardinality.ManyToOne;
            }
        }
    }
}
