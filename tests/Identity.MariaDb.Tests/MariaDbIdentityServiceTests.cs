using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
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
/// The token and user jobs on MariaDB.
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

        // A reference token is a grant row in the database.
        var reference = await _host.Client.RequestPasswordTokenAsync(new PasswordTokenRequest
        {
            Address = "http://localhost/connect/token",
            ClientId = TokenHelper.ClientId,
            ClientSecret = SecretGenerator.ConstSecret,
            Scope = "openid profile server_portal",
            UserName = "admin",
            Password = "admin",
            Parameters = { { "use-reference", "true" } }
        });
        Assert.False(reference.IsError, reference.Error + " " + reference.ErrorDescription);
        Assert.DoesNotContain(".", reference.AccessToken);
    }

    [Fact]
    public async Task AdminAddsAUserWhoCanSignInAndRemovesIt()
    {
        var admin = (await RequestPasswordTokenAsync(_host, "admin", "admin")).AccessToken;
        Task<HttpResponseMessage> Send(HttpMethod method, string path, object body = null)
        {
            var request = new HttpRequestMessage(method, path) { Content = body == null ? null : JsonContent.Create(body) };
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", admin);
            return _host.Client.SendAsync(request);
        }

        var added = Newtonsoft.Json.Linq.JObject.Parse(await (await Send(HttpMethod.Post, "/api/v1/users", new { Username = "alice", Email = "alice@example.com", Password = "alice123" })).Content.ReadAsStringAsync());
        Assert.False((await RequestPasswordTokenAsync(_host, "alice", "alice123")).IsError);

        Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Delete, "/api/v1/users/" + (string)added["model"]["id"])).StatusCode);
        Assert.True((await RequestPasswordTokenAsync(_host, "alice", "alice123")).IsError);
    }
}
