using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Services;
using IdentityModel.Client;

// The service's seed entities are static objects, so one test process seeds one database: the
// MariaDB host runs in this project of its own, the PostgreSQL hosts in Identity.Tests.

/// <summary>
/// The same host on MariaDB (the database is made empty beforehand; the service makes the tables).
/// </summary>
public sealed class MariaDbIdentityHost : IdentityHost
{
    private const string Server = "Server=127.0.0.1;Port=3306;User=root;Password=root";

    protected override string StorageType => "MySql";

    protected override string ConnectionString => $"{Server};Database={_database}";

    private async Task ExecuteAsync(string sql)
    {
        await using var connection = new MySqlConnector.MySqlConnection(Server);
        await connection.OpenAsync();
        await using var command = new MySqlConnector.MySqlCommand(sql, connection);
        await command.ExecuteNonQueryAsync();
    }

    protected override Task CreateDatabaseAsync() => ExecuteAsync($"CREATE DATABASE {_database}");

    protected override Task DropDatabaseAsync()
    {
        MySqlConnector.MySqlConnection.ClearAllPools();
        return ExecuteAsync($"DROP DATABASE IF EXISTS {_database}");
    }
}

/// <summary>
/// The token job on MariaDB.
/// </summary>
public class MariaDbIdentityServiceTests : IClassFixture<MariaDbIdentityHost>
{
    private readonly MariaDbIdentityHost _host;

    public MariaDbIdentityServiceTests(MariaDbIdentityHost host)
    {
        _host = host;
    }

    private static Task<TokenResponse> RequestPasswordTokenAsync(IdentityHost host, string userName, string password)
    {
        return host.Client.RequestPasswordTokenAsync(new PasswordTokenRequest
        {
            Address = "http://localhost/connect/token",
            ClientId = TokenHelper.ClientId,
            ClientSecret = SecretGenerator.ConstSecret,
            Scope = "openid profile server_portal",
            UserName = userName,
            Password = password
        });
    }

    [Fact]
    public async Task PasswordGrantIssuesTokenForTheSeededAdminAndRefusesAWrongPassword()
    {
        var token = await RequestPasswordTokenAsync(_host, "admin", "admin");
        Assert.False(token.IsError, token.Error + " " + token.ErrorDescription);
        Assert.True((await RequestPasswordTokenAsync(_host, "admin", "wrong-password")).IsError);
    }
}
