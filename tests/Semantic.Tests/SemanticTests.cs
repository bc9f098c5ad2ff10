using System.Text;
using GrapeCity.DataModel.RelationalProvider;
using GrapeCity.DataModel.RelationalProvider.Data;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Semantic.Tests;

/// <summary>
/// The data source view and semantic model generated, through the provider registered under the
/// given name, from a database of customers and their orders.
/// </summary>
public sealed class ShopModel
{
    public const string Schema = @"
CREATE TABLE Customers (Id INTEGER PRIMARY KEY, Name VARCHAR(20) NOT NULL, City VARCHAR(20) NOT NULL);
CREATE TABLE Orders (Id INTEGER PRIMARY KEY, CustomerId INTEGER NOT NULL REFERENCES Customers(Id), Amount DECIMAL(10,2) NOT NULL);
INSERT INTO Customers VALUES (1, 'Ann', 'Oslo'), (2, 'Bob', 'Rome'), (3, 'Cid', 'Oslo');
INSERT INTO Orders VALUES (1, 1, 10.5), (2, 1, 4.5), (3, 2, 7), (4, 3, 100);";

    public ShopModel(string provider, string connectionString)
    {
        var dataSource = new RelationalDataSource { Name = "Shop", Provider = provider, ConnectionString = connectionString };
        View = DataSourceViewManager.GenerateDataSourceView(dataSource, null, false, null);
        Model = SemanticModelManager.Generate(View);
    }

    public DataSourceView View { get; }

    public SemanticModel Model { get; }

    public Entity Entity(string table) => Model.Entities.Single(e => e.Binding!.Name.EndsWith(table, StringComparison.OrdinalIgnoreCase));

    public string ModelXml()
    {
        using var stream = new MemoryStream();
        new SemanticModelDefinition(Model).Save(stream);
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    /// <summary>
    /// Writes the model to a file for the time of the action, as a semantic connection reads it.
    /// </summary>
    public void WithModelFile(Action<string> action)
    {
        var modelPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "semantic_" + Guid.NewGuid().ToString("N") + ".xml");
        File.WriteAllText(modelPath, ModelXml());
        try
        {
            action(modelPath);
        }
        finally
        {
            File.Delete(modelPath);
        }
    }
}

/// <summary>
/// A SQLite database file made for the test run, read through the SQLite provider (046).
/// </summary>
public sealed class ShopDatabase : IDisposable
{
    public ShopDatabase()
    {
        Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "semantic_" + Guid.NewGuid().ToString("N") + ".db");
        var connectionString = new SqliteConnectionStringBuilder { DataSource = Path, Pooling = false }.ToString();
        using (var connection = new SqliteConnection(connectionString))
        {
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = ShopModel.Schema;
            command.ExecuteNonQuery();
        }

        Shop = new ShopModel("SQLITE", connectionString);
    }

    public string Path { get; }

    public ShopModel Shop { get; }

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        File.Delete(Path);
    }
}

public class SemanticTests : IClassFixture<ShopDatabase>
{
    private readonly ShopDatabase _db;

    public SemanticTests(ShopDatabase db)
    {
        _db = db;
    }

    [Fact]
    public void ModelGeneratedFromSchemaHasEntitiesRolesAndReadsBackFromItsXml()
    {
        var customers = _db.Shop.Entity("Customers");
        Assert.Contains(customers.Attributes, a => a.Name == "City");
        Assert.Single(customers.Roles);

        var xml = _db.Shop.ModelXml();
        var definition = new SemanticModelDefinition(new MemoryStream(Encoding.UTF8.GetBytes(xml)));

        Assert.Equal(_db.Shop.Model.Entities.Count, definition.Model.Entities.Count);
        Assert.Equal(xml, Save(definition));
    }

    [Fact]
    public void ViewGeneratedWithoutTableNamesHoldsEveryTableAndRelation()
    {
        var dataSource = new RelationalDataSource { Name = "Shop", Provider = "SQLITE", ConnectionString = new SqliteConnectionStringBuilder { DataSource = _db.Path, Pooling = false }.ToString() };

        var view = (GrapeCity.DataModel.RelationalProvider.Definition.RelationalDataSourceView)DataSourceViewManager.GenerateDataSourceView(dataSource, null, false);

        Assert.Equal(new[] { "Customers", "Orders" }, view.Tables.Select(t => t.DbTableName).OrderBy(n => n));
        Assert.Single(view.Relations);
    }

    [Fact]
    public void ModelXmlOutsideTheModelNamespaceIsRefused()
    {
        var xml = _db.Shop.ModelXml().Replace("schemas/2008/9/semanticmodeling", "schemas/other");

        var ex = Assert.Throws<System.Xml.XmlException>(
            () => new SemanticModelDefinition(new MemoryStream(Encoding.UTF8.GetBytes(xml))));
        Assert.Contains("namespace is not associated", ex.Message);
    }

    [Fact]
    public void QueryWithFilterAndAggregateRunsThroughSemanticConnection()
    {
        Assert.Equal(OsloTotals, Totals(_db.Shop));
    }

    [Fact]
    public void QueryParameterValueReachesTheDatabase()
    {
        var city = new Parameter { Name = "City", DataType = DataType.String };
        var rows = new Dictionary<string, double>();
        RunQuery(_db.Shop, new ParameterReferenceNode(city), command =>
        {
            var value = command.CreateParameter();
            value.Name = "City";
            value.Value = "Oslo";
            command.Parameters.Add(value);
            using var reader = command.ExecuteReader();
            while (reader.Read())
                rows.Add((string)reader.GetValue(reader.GetOrdinal("Name")), Convert.ToDouble(reader.GetValue(reader.GetOrdinal("Total"))));
        }, city);

        Assert.Equal(OsloTotals, rows);
    }

    [Fact]
    public void FilterComparingTextWithNumberIsRefusedWithItsDiagnostic()
    {
        var number = new LiteralNode(5);
        RunQuery(_db.Shop, number, command =>
        {
            var ex = Assert.Throws<GrapeCity.DataModel.SemanticModeling.Data.SemanticException>(() => command.ExecuteReader());
            var error = Assert.IsType<ExpressionError>(Assert.Single(ex.Errors));
            Assert.Equal(ErrorLevel.Error, error.Level);
            Assert.Equal(ErrorMessages.InconsistentArgumentTypes, error.Message);
            Assert.Equal(5L, ((LiteralNode)error.Expression.Node!).Value);
        });
    }

    [Fact]
    public void EntityWithOneShownAttributeBesideItsHiddenKeyIsALookup()
    {
        var model = new SemanticModel();
        var city = new Entity("City");
        city.Fields.Add(new GrapeCity.DataModel.SemanticModeling.Definition.Attribute("Id") { Hidden = true });
        city.Fields.Add(new GrapeCity.DataModel.SemanticModeling.Definition.Attribute("Name"));
        model.Entities.Add(city);

        new GrapeCity.DataModel.RelationalProvider.Generation.SemanticModelTools.LookupFinder().Run(model);

        Assert.True(city.IsLookup);
    }

    [Fact]
    public void NonAggregatePathThroughOneToOneRoleCompiles()
    {
        var model = new SemanticModelDefinition(new MemoryStream(Encoding.UTF8.GetBytes(_db.Shop.ModelXml()))).Model;
        var customer = model.Entities.Single(e => e.Binding!.Name.EndsWith("Customers", StringComparison.OrdinalIgnoreCase));
        var order = model.Entities.Single(e => e.Binding!.Name.EndsWith("Orders", StringComparison.OrdinalIgnoreCase));
        var toCustomer = order.Roles.Single();
        toCustomer.Cardinality = Cardinality.OneToOne;
        var name = new Expression(null, new AttributeReferenceNode(Attr(customer, "Name")));
        name.Path.Add(new RolePathItem(toCustomer));

        var result = new GrapeCity.DataModel.SemanticProvider.Compilation.SemanticModelFunctionCompilerManager().Compile(order, name);

        Assert.Empty(result.CompilationErrors);
    }

    [Fact]
    public void SemanticModelingAssemblyResolvesOnlyItsOwnName()
    {
        DataProviderRegistry.GetRegisteredProviderFactories();
        var loaded = typeof(SemanticModel).Assembly.GetName();
        var other = new System.Reflection.AssemblyName($"{loaded.Name}.Other, Version={loaded.Version}, Culture=neutral, PublicKeyToken=null");

        Assert.Throws<FileNotFoundException>(() => System.Reflection.Assembly.Load(other));
    }

    public static readonly Dictionary<string, double> OsloTotals = new() { ["Ann"] = 15, ["Cid"] = 100 };

    /// <summary>
    /// Each Oslo customer's name with the total of their orders, read through a semantic
    /// connection over the saved model.
    /// </summary>
    public static Dictionary<string, double> Totals(ShopModel shop)
    {
        var rows = new Dictionary<string, double>();
        RunQuery(shop, new LiteralNode("Oslo"), command =>
        {
            using var reader = command.ExecuteReader();
            while (reader.Read())
                rows.Add((string)reader.GetValue(reader.GetOrdinal("Name")), Convert.ToDouble(reader.GetValue(reader.GetOrdinal("Total"))));
        });
        return rows;
    }

    /// <summary>
    /// Runs, over the saved model, the query of each customer's name and order total for the
    /// customers whose city equals the given value.
    /// </summary>
    private static void RunQuery(ShopModel shop, ExpressionNode city, Action<GrapeCity.DataModel.SemanticModeling.Data.IDbCommand> run, Parameter? parameter = null)
    {
        shop.WithModelFile(modelPath =>
        {
            var model = new SemanticModelDefinition(new FileInfo(modelPath)).Model;
            var customer = model.Entities.Single(e => e.Binding!.Name.EndsWith("Customers", StringComparison.OrdinalIgnoreCase));
            var order = model.Entities.Single(e => e.Binding!.Name.EndsWith("Orders", StringComparison.OrdinalIgnoreCase));

            var grouping = new Grouping { Name = "Customer", Expression = new Expression { Node = new EntityReferenceNode(customer) } };
            grouping.Details.Add(new Expression("Name", new AttributeReferenceNode(Attr(customer, "Name"))));
            var sum = new FunctionNode("Sum");
            var amount = new Expression(null, new AttributeReferenceNode(Attr(order, "Amount")));
            amount.Path.Add(new RolePathItem(customer.Roles.Single()));
            sum.Arguments.Add(amount);
            grouping.Details.Add(new Expression("Total", sum));
            var equalTo = new FunctionNode("EqualTo");
            equalTo.Arguments.Add(new Expression(null, new AttributeReferenceNode(Attr(customer, "City"))));
            equalTo.Arguments.Add(new Expression(null, city));
            var hierarchy = new Hierarchy { BaseEntity = customer, Filter = new Expression(null, equalTo) };
            hierarchy.Groupings.Add(grouping);
            var query = new SemanticQuery(model);
            query.Hierarchies.Add(hierarchy);
            if (parameter != null)
                query.Parameters.Add(parameter);

            var text = new StringBuilder();
            using (var writer = System.Xml.XmlWriter.Create(text))
                new GrapeCity.DataModel.SemanticModeling.Serialization.SemanticQuerySerializationManager().Write(query, writer);

            using var connection = new GrapeCity.DataModel.SemanticProvider.Data.SemanticConnection(modelPath);
            connection.Open();
            var command = connection.CreateCommand();
            command.CommandText = text.ToString();
            run(command);
        });
    }

    private static GrapeCity.DataModel.SemanticModeling.Definition.Attribute Attr(Entity entity, string name)
        => entity.Attributes.Single(a => a.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

    private static string Save(SemanticModelDefinition definition)
    {
        using var stream = new MemoryStream();
        definition.Save(stream);
        return Encoding.UTF8.GetString(stream.ToArray());
    }
}
