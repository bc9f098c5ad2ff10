using System.Text;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Semantic.Tests;

/// <summary>
/// SQL that the relational provider (098) writes for a semantic query, over a SQLite
/// database of tagged notes made for the test class.
/// </summary>
public sealed class RelationalQuerySqlTests : IDisposable
{
    private readonly string _path = Path.Combine(Path.GetTempPath(), "semantic_" + Guid.NewGuid().ToString("N") + ".db");
    private readonly ShopModel _notes;

    public RelationalQuerySqlTests()
    {
        var connectionString = new SqliteConnectionStringBuilder { DataSource = _path, Pooling = false }.ToString();
        using (var connection = new SqliteConnection(connectionString))
        {
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = "CREATE TABLE Notes (Id INTEGER PRIMARY KEY, Tag VARCHAR(20) NULL); INSERT INTO Notes VALUES (1, '{a}'), (2, 'b'), (3, NULL);";
            command.ExecuteNonQuery();
        }

        _notes = new ShopModel("SQLITE", connectionString);
    }

    [Fact]
    public void NotEqualToOnANullableColumnKeepsBracesOfItsText()
    {
        var tags = new List<object>();
        _notes.WithModelFile(modelPath =>
        {
            var model = new SemanticModelDefinition(new FileInfo(modelPath)).Model;
            var note = model.Entities.Single();
            var tag = note.Attributes.Single(a => a.Name == "Tag");
            var grouping = new Grouping { Name = "Note", Expression = new Expression { Node = new EntityReferenceNode(note) } };
            grouping.Details.Add(new Expression("Tag", new AttributeReferenceNode(tag)));
            var notEqualTo = new FunctionNode("NotEqualTo");
            notEqualTo.Arguments.Add(new Expression(null, new AttributeReferenceNode(tag)));
            notEqualTo.Arguments.Add(new Expression(null, new LiteralNode("{a}")));
            var hierarchy = new Hierarchy { BaseEntity = note, Filter = new Expression(null, notEqualTo) };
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
            using var reader = command.ExecuteReader();
            while (reader.Read())
                tags.Add(reader.GetValue(reader.GetOrdinal("Tag")));
        });

        Assert.Equal(new object[] { "b", DBNull.Value }, tags.OrderBy(t => t is DBNull));
    }

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        File.Delete(_path);
    }
}
