using System.Text;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Data;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Serialization;
using GrapeCity.DataModel.SemanticProvider.Data;
using Xunit;

namespace Semantic.Tests;

/// <summary>
/// The semantic model's XML (099) and the semantic connection (100).
/// </summary>
public class ModelXmlAndConnectionTests : IClassFixture<ShopDatabase>
{
    private readonly ShopDatabase _db;

    public ModelXmlAndConnectionTests(ShopDatabase db)
    {
        _db = db;
    }

    [Fact]
    public void QualifiedCustomPropertyKeepsItsNameAndUnsignedValue()
    {
        var definition = new SemanticModelDefinition(new MemoryStream(Encoding.UTF8.GetBytes(_db.Shop.ModelXml())));
        definition.Model.CustomProperties.Add(new CustomProperty("Width", (ushort)7) { XmlNamespace = new XmlNamespace("x", "urn:shop") });
        using var stream = new MemoryStream();
        definition.Save(stream);

        var read = new SemanticModelDefinition(new MemoryStream(stream.ToArray()));

        Assert.Equal((ushort)7, read.Model.CustomProperties.Find("Width")?.Value);
    }

    [Fact]
    public void ClosedConnectionReportsClosed()
    {
        _db.Shop.WithModelFile(path =>
        {
            using var connection = new SemanticConnection(path);
            connection.Open();
            connection.Close();
            Assert.Equal(ConnectionState.Closed, connection.State);
        });
    }
}
