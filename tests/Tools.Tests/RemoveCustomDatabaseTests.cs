using System;
using MySql.Data.MySqlClient;
using Npgsql;
using Xunit;

public class RemoveCustomDatabaseTests
{
    private const string App = "ArtifactTemplate-RemoveCustomDatabase";

    [Fact]
    public void DropsPostgresKingbaseAndMySqlDatabases()
    {
        foreach (var (type, server) in new[] { ("Postgres", Tool.Pg), ("Kingbase", Tool.Pg), ("MySql", Tool.My) })
        {
            var name = Tool.UniqueName("rcd_");
            Execute(type, server, $"CREATE DATABASE {name}");
            Assert.Equal(1, Count(type, server, name));

            var (_, output) = Tool.Run(App, type, server + ";Database=" + name);

            Assert.Equal("Delete database success or operation success", output.Trim());
            Assert.Equal(0, Count(type, server, name));
        }
    }

    [Fact]
    public void WrongArgumentsAndMissingDatabaseAreReported()
    {
        Assert.Equal("args length is not 2", Tool.Run(App, "Postgres").Output.Trim());
        var (_, output) = Tool.Run(App, "Postgres", Tool.Pg + ";Database=" + Tool.UniqueName("rcd_"));
        Assert.StartsWith("Delete database fail. Exception message: 3D000", output);
    }

    private static void Execute(string type, string server, string sql)
    {
        using System.Data.Common.DbConnection conn = type == "MySql" ? new MySqlConnection(server) : new NpgsqlConnection(server);
        conn.Open();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    private static long Count(string type, string server, string name)
    {
        using System.Data.Common.DbConnection conn = type == "MySql" ? new MySqlConnection(server) : new NpgsqlConnection(server);
        conn.Open();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = type == "MySql"
            ? "SELECT COUNT(*) FROM information_schema.schemata WHERE schema_name = @name"
            : "SELECT COUNT(*) FROM pg_database WHERE datname = @name";
        var p = cmd.CreateParameter();
        p.ParameterName = "name";
        p.Value = name;
        cmd.Parameters.Add(p);
        return Convert.ToInt64(cmd.ExecuteScalar());
    }
}
