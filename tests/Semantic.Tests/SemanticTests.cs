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
/// A SQLite database of customers and their orders, made for the test run, with the data source
/// view and semantic model generated from its schema.
/// </summary>
public sealed class ShopDatabase : IDisposable
{
    public ShopDatabase()
    {
        Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "semantic_" + Guid.NewGuid().ToString("N") + ".db");
        ConnectionString = new SqliteConnectionStringBuilder { DataSource = Path, Pooling = false }.ToString();
        using (var connection = new SqliteConnection(ConnectionString))
        {
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = @"
CREATE TABLE Customers (Id INTEGER PRIMARY KEY, Name TEXT NOT NULL, City TEXT NOT NULL);
CREATE TABLE Orders (Id INTEGER PRIMARY KEY, CustomerId INTEGER NOT NULL REFERENCES Customers(Id), Amount REAL NOT NULL);
INSERT INTO Customers VALUES (1, 'Ann', 'Oslo'), (2, 'Bob', 'Rome'), (3, 'Cid', 'Oslo');
INSERT INTO Orders VALUES (1, 1, 10.5), (2, 1, 4.5), (3, 2, 7), (4, 3, 100);";
            command.ExecuteNonQuery();
        }

        DataProviderRegistry.Register("SQLITE", new SqliteTestProviderFactory());
        var dataSource = new RelationalDataSource { Name = "Shop", Provider = "SQLITE", ConnectionString = ConnectionString };
        View = DataSourceViewManager.GenerateDataSourceView(dataSource, null, false, (string[])null);
        Model = SemanticModelManager.Generate(View);
    }

    public string Path { get; }

    public string ConnectionString { get; }

    public DataSourceView View { get; }

    public SemanticModel Model { get; }

    public string ModelXml()
    {
        using var stream = new MemoryStream();
        new SemanticModelDefinition(Model).Save(stream);
        return Encoding.UTF8.GetString(stream.ToArray());
    }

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
        var customers = _db.Model.Entities.Single(e => e.Binding!.Name == "_Customers");
        Assert.Contains(customers.Attributes, a => a.Name == "City");
        Assert.Single(customers.Roles);

        var xml = _db.ModelXml();
        var definition = new SemanticModelDefinition(new MemoryStream(Encoding.UTF8.GetBytes(xml)));

        Assert.Equal(_db.Model.Entities.Count, definition.Model.Entities.Count);
        Assert.Equal(xml, Save(definition));
    }

    [Fact]
    public void ModelXmlOutsideTheModelNamespaceIsRefused()
    {
        var xml = _db.ModelXml().Replace("schemas/2008/9/semanticmodeling", "schemas/other");

        var ex = Assert.Throws<System.Xml.XmlException>(
            () => new SemanticModelDefinition(new MemoryStream(Encoding.UTF8.GetBytes(xml))));
        Assert.Contains("namespace is not associated", ex.Message);
    }

    [Fact]
    public void QueryWithFilterAndAggregateRunsThroughSemanticConnection()
    {
        var rows = new Dictionary<string, double>();
        RunQuery(new LiteralNode("Oslo"), command =>
        {
            using var reader = command.ExecuteReader();
            while (reader.Read())
                rows.Add((string)reader.GetValue(reader.GetOrdinal("Name")), Convert.ToDouble(reader.GetValue(reader.GetOrdinal("Total"))));
        });

        Assert.Equal(new Dictionary<string, double> { ["Ann"] = 15, ["Cid"] = 100 }, rows);
    }

    [Fact]
    public void FilterComparingTextWithNumberIsRefusedWithItsDiagnostic()
    {
        var number = new LiteralNode(5);
        RunQuery(number, command =>
        {
            var ex = Assert.Throws<GrapeCity.DataModel.SemanticModeling.Data.SemanticException>(() => command.ExecuteReader());
            var error = Assert.IsType<ExpressionError>(Assert.Single(ex.Errors));
            Assert.Equal(ErrorLevel.Error, error.Level);
            Assert.Equal(ErrorMessages.InconsistentArgumentTypes, error.Message);
            Assert.Equal(5L, ((LiteralNode)error.Expression.Node!).Value);
        });
    }

    /// <summary>
    /// Runs, over the saved model, the query of each customer's name and order total for the
    /// customers whose city equals the given value.
    /// </summary>
    private void RunQuery(ExpressionNode city, Action<GrapeCity.DataModel.SemanticModeling.Data.IDbCommand> run)
    {
        var modelPath = _db.Path + Guid.NewGuid().ToString("N") + ".xml";
        File.WriteAllText(modelPath, _db.ModelXml());
        try
        {
            var model = new SemanticModelDefinition(new FileInfo(modelPath)).Model;
            var customer = model.Entities.Single(e => e.Binding!.Name == "_Customers");
            var order = model.Entities.Single(e => e.Binding!.Name == "_Orders");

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

            var text = new StringBuilder();
            using (var writer = System.Xml.XmlWriter.Create(text))
                new GrapeCity.DataModel.SemanticModeling.Serialization.SemanticQuerySerializationManager().Write(query, writer);

            using var connection = new GrapeCity.DataModel.SemanticProvider.Data.SemanticConnection(modelPath);
            connection.Open();
            var command = connection.CreateCommand();
            command.CommandText = text.ToString();
            run(command);
        }
        finally
        {
            File.Delete(modelPath);
        }
    }

    private static GrapeCity.DataModel.SemanticModeling.Definition.Attribute Attr(Entity entity, string name)
        => entity.Attributes.Single(a => a.Name == name);

    private static string Save(SemanticModelDefinition definition)
    {
        using var stream = new MemoryStream();
        definition.Save(stream);
        return Encoding.UTF8.GetString(stream.ToArray());
    }
}
