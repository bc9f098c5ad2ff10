using GrapeCity.SemanticModelDataProvider.Extensibility.Data;
using SemanticModelDataProvider.ModelDataProvider;
using Xunit;

namespace Semantic.Tests;

/// <summary>
/// Query text read by the semantic model data provider (047).
/// </summary>
public class DataProviderQueryTextTests : IClassFixture<ShopDatabase>
{
    private readonly ShopDatabase _db;

    public DataProviderQueryTextTests(ShopDatabase db)
    {
        _db = db;
    }

    [Fact]
    public void FieldAfterARepeatedFieldIsReadByItsOwnOrdinal()
    {
        _db.Shop.WithModelFile(path =>
        {
            using var connection = new NewSemanticModelDataProviderFactory().CreateConnection();
            connection.ConnectionString = path;
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = "select Name, Name, City from Customer where [Name] = \"Bob\"";
            using var reader = command.ExecuteReader();
            Assert.True(reader.Read());
            Assert.Equal("Rome", reader.GetValue(reader.GetOrdinal("City")));
        });
    }
}
