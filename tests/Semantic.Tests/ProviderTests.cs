using GrapeCity.DataModel.SemanticModeling.Extensibility;
using GrapeCity.DataModel.SemanticModeling.RelationalModel;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using MySqlConnector;
using Npgsql;
using Xunit;

// The provider registry fills itself once, on first use, from its folder; the tests share it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Semantic.Tests;

/// <summary>
/// The semantic data providers, as the registry's folder scan finds them, each answering the
/// same semantic query over a model generated from a database made for the test.
/// </summary>
public class ProviderTests
{
    [Fact]
    public void PostgreSqlProviderAnswersQueryOverGeneratedModel()
    {
        const string server = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Pooling=false";
        var name = "semantic_" + Guid.NewGuid().ToString("N");
        Execute(new NpgsqlConnection(server + ";Database=postgres"), $"CREATE DATABASE {name}");
        try
        {
            Execute(new NpgsqlConnection($"{server};Database={name}"), ShopModel.Schema);

            var shop = new ShopModel("POSTGRESQL", $"{server};Database={name}");

            Assert.Single(shop.Entity("customers").Roles);
            Assert.Equal(SemanticTests.OsloTotals, SemanticTests.Totals(shop));
        }
        finally
        {
            Execute(new NpgsqlConnection(server + ";Database=postgres"), $"DROP DATABASE IF EXISTS {name} WITH (FORCE)");
        }
    }

    [Fact]
    public void MySqlProviderAnswersQueryOverGeneratedModelOnMariaDb()
    {
        const string server = "Server=127.0.0.1;Port=3306;User ID=root;Password=root;Pooling=false";
        var name = "semantic_" + Guid.NewGuid().ToString("N");
        Execute(new MySqlConnection(server), $"CREATE DATABASE {name}");
        try
        {
            Execute(new MySqlConnection($"{server};Database={name}"), ShopModel.Schema);

            var shop = new ShopModel("MYSQL", $"{server};Database={name}");

            Assert.Single(shop.Entity("customers").Roles);
            Assert.Equal(SemanticTests.OsloTotals, SemanticTests.Totals(shop));
        }
        finally
        {
            Execute(new MySqlConnection(server), $"DROP DATABASE IF EXISTS {name}");
        }
    }

    /// <summary>
    /// SQL Server and Oracle are followed without a server: the SQL their providers write for a
    /// sample of a view, the year of a date literal, and a parameter.
    /// </summary>
    [Theory]
    [InlineData("SQLCLIENT", "(SELECT TOP 5 * FROM [Orders] WITH(NOLOCK)) t", "(DATEPART(YEAR, '2020-01-02 03:04:05'))", "@p")]
    [InlineData("ORACLE", "(SELECT * FROM \"Orders\" WHERE rownum <= 5) t", "(EXTRACT(YEAR FROM to_date('2020-01-02 03:04:05', 'YYYY-MM-DD HH24:MI:SS')))", ":p")]
    public void ProviderWritesItsDialect(string provider, string sample, string year, string parameter)
    {
        var factory = DataProviderRegistry.GetFactory(provider);
        var syntax = factory.CreateSyntaxProvider();
        var date = syntax.LiteralFormatter.Format(GrapeCity.DataModel.SemanticModeling.Definition.DataType.DateTime, new DateTime(2020, 1, 2, 3, 4, 5)).Single();

        Assert.Equal(sample, factory.CreateStatisticsProvider().GetSampleFormat("unknown", string.Format(syntax.DelimitedIdentifierFormat, "Orders"), "t", TableType.View, 5));
        Assert.Equal(year, syntax.FunctionFormatter.FormatYear(date));
        Assert.Equal(parameter, string.Format(syntax.ParameterReferenceFormat, "p"));
    }

    /// <summary>
    /// Oracle holds an empty string as NULL, so "not equal to the empty text" keeps NULL values
    /// out rather than matching every row.
    /// </summary>
    [Fact]
    public void OracleNotEqualToEmptyTextLeavesOutNullValues()
    {
        var formatter = DataProviderRegistry.GetFactory("ORACLE").CreateSyntaxProvider().FunctionFormatter;

        Assert.Equal("(((LENGTH(\"Name\")) <> 0) OR (\"Name\" <> N''))", formatter.FormatNotEqualTo("\"Name\"", "N''"));
    }

    /// <summary>
    /// Oracle holds an empty string as NULL, so "equal to the empty text" matches NULL values.
    /// </summary>
    [Fact]
    public void OracleEqualToEmptyTextMatchesNullValues()
    {
        var formatter = DataProviderRegistry.GetFactory("ORACLE").CreateSyntaxProvider().FunctionFormatter;

        Assert.Equal("((((LENGTH(\"Name\")) = 0) OR (\"Name\" = N'')) OR \"Name\" IS NULL)", formatter.FormatEqualTo("\"Name\"", "N''"));
    }

    private static void Execute(System.Data.Common.DbConnection connection, string sql)
    {
        using (connection)
        {
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            command.ExecuteNonQuery();
        }
    }
}
