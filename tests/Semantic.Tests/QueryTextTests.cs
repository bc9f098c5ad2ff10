using GrapeCity.SemanticModelDataProvider.Extensibility.Data;
using SemanticModelDataProvider.ModelDataProvider;
using Xunit;

namespace Semantic.Tests;

/// <summary>
/// Query text read by the semantic model data provider (047) and run over the SQLite shop model.
/// </summary>
public class QueryTextTests : IClassFixture<ShopDatabase>
{
    private readonly ShopDatabase _db;

    public QueryTextTests(ShopDatabase db)
    {
        _db = db;
    }

    [Fact]
    public void QueryTextWithFilterRunsThroughTheProviderFactory()
    {
        var rows = new List<string>();
        Run("select Name, City from Customer where [City] = \"Oslo\" and not ([Name] = \"Ann\")", command =>
        {
            using var reader = command.ExecuteReader();
            Assert.Equal(new[] { "Name", "City" }, new[] { reader.GetName(0), reader.GetName(1) });
            while (reader.Read())
                rows.Add($"{reader.GetValue(reader.GetOrdinal("Name"))} {reader.GetValue(1)}");
        });

        Assert.Equal(new[] { "Cid Oslo" }, rows);
    }

    [Fact]
    public void MalformedQueryOrFilterIsRefusedBeforeItRuns()
    {
        Run("select Name from Customer where [City] = ", command =>
            Assert.Equal("The filter is invalid.", Assert.Throws<ArgumentException>(() => command.ExecuteReader()).Message));
        Run("select from Customer", command =>
            Assert.Equal("The query is invalid.", Assert.Throws<ArgumentException>(() => command.ExecuteReader()).Message));
        Run("select Name from Shopper", command =>
            Assert.Equal("The entity 'Shopper' was not found.", Assert.Throws<ArgumentException>(() => command.ExecuteReader()).Message));
    }

    private void Run(string query, Action<IDbCommand> run)
    {
        _db.Shop.WithModelFile(path =>
        {
            using var connection = new NewSemanticModelDataProviderFactory().CreateConnection();
            connection.ConnectionString = path;
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = query;
            run(command);
        });
    }
}
