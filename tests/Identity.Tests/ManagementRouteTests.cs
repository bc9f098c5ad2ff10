using System.Net.Http;
using System.Threading.Tasks;
using IdentityModel.Client;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

/// <summary>
/// The admin API's organisation, user, client and resource routes on good input.
/// </summary>
public partial class IdentityServiceTests
{
    /// <summary>Sends as the admin and gives the reply's JSON, which must come with a success status.</summary>
    private async Task<JToken> AdminAsync(HttpMethod method, string path, object body = null)
    {
        var request = new HttpRequestMessage(method, path) { Content = body == null ? null : System.Net.Http.Json.JsonContent.Create(body) };
        request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", (await RequestPasswordTokenAsync("admin", "admin")).AccessToken);
        var response = await _host.Client.SendAsync(request);
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, $"{method} {path}: {(int)response.StatusCode} {text}");
        return text.Length == 0 ? null : JToken.Parse(text);
    }

    private static string NewName(string prefix) => prefix + System.Guid.NewGuid().ToString("N")[..8];

    /// <summary>Sales' roles with its sub-organisations' leave out the sibling SalesOps'; a user taken out of a role comes back without its password hash.</summary>
    [Fact]
    public async Task OrganisationRolesKeepToTheOrganisationAndItsUsersHashesToThemselves()
    {
        var name = NewName("Sales");
        var sales = (string)(await AdminAsync(HttpMethod.Post, "/api/v1/organizations", new { name }))["id"];
        var east = (string)(await AdminAsync(HttpMethod.Post, "/api/v1/organizations", new { name = "East", parentTenantId = sales }))["id"];
        var ops = (string)(await AdminAsync(HttpMethod.Post, "/api/v1/organizations", new { name = name + "Ops" }))["id"];
        var clerk = (string)(await AdminAsync(HttpMethod.Post, $"/api/v1/organizations/{sales}/roles", new { name = "Clerk" }))[0]["id"];
        await AdminAsync(HttpMethod.Post, $"/api/v1/organizations/{east}/roles", new { name = "Courier" });
        await AdminAsync(HttpMethod.Post, $"/api/v1/organizations/{ops}/roles", new { name = "Planner" });

        var roles = await AdminAsync(HttpMethod.Get, $"/api/v1/organizations/{sales}/roles?includeSubTenantRoles=true");
        Assert.Contains(roles, r => (string)r["name"] == "Courier");
        Assert.All(roles, r => Assert.Contains((string)r["tenantId"], new[] { sales, east }));

        var user = (string)(await AdminAsync(HttpMethod.Post, "/api/v1/users", new { username = NewName("clerk"), email = NewName("c") + "@example.com", password = "clerk123" }))["model"]["id"];
        await AdminAsync(HttpMethod.Post, $"/api/v1/organizations/{sales}/users", new { userIds = new[] { user } });
        await AdminAsync(HttpMethod.Post, $"/api/v1/organizations/{sales}/roles/{clerk}/users", new { userIds = new[] { user } });
        var removed = await AdminAsync(HttpMethod.Delete, $"/api/v1/organizations/{sales}/roles/{clerk}/users/{user}");
        Assert.Equal(user, (string)removed["id"]);
        Assert.Null(removed["passwordHash"]);
    }

    /// <summary>A value outside a custom property's allowed ones is refused; the locked list gives the id that unlocks.</summary>
    [Fact]
    public async Task UsersTakeOnlyAllowedPropertyValuesAndALockedOneIsUnlockedFromTheList()
    {
        var property = NewName("Dept");
        await AdminAsync(HttpMethod.Post, "/api/v1/customizeproperties", new { name = property, availableValues = new[] { "Sales", "Finance", "IT" } });
        var refused = await AdminAsync(HttpMethod.Post, "/api/v1/users", new
        {
            username = NewName("hr"), email = NewName("hr") + "@example.com", password = "hr123456",
            customizePropertyInfo = new System.Collections.Generic.Dictionary<string, string[]> { [property] = new[] { "HR" } }
        });
        Assert.Equal("1012", (string)refused["errors"]?[0]?["code"]);

        var locked = NewName("locked");
        using (var scope = _host.Services.CreateScope())
        {
            var logs = scope.ServiceProvider.GetRequiredService<GrapeCity.Enterprise.Identity.Database.Interfaces.ILoginLogManagementService>();
            for (var i = 0; i < logs.ErrorCountLimit; i++)
            {
                await logs.LogFailAsync(locked);
            }
        }

        var id = (string)Assert.Single((await AdminAsync(HttpMethod.Get, "/api/v1/users/locked"))["models"], m => (string)m["username"] == locked)["id"];
        Assert.Null((await AdminAsync(HttpMethod.Post, $"/api/v1/users/{id}/unlock"))["errors"]);
        Assert.DoesNotContain((await AdminAsync(HttpMethod.Get, "/api/v1/users/locked"))["models"], m => (string)m["username"] == locked);
    }

    /// <summary>A client updated with claims, enabled or given a new secret still gets a token.</summary>
    [Fact]
    public async Task AnUpdatedEnabledOrReKeyedClientGetsAToken()
    {
        var client = new { clientId = NewName("client"), clientName = "Client", clientSecret = "secret1", allowedGrantTypes = new[] { "client_credentials" }, allowedScopes = new[] { "server_portal" } };
        async Task GetsToken(string secret)
        {
            var token = await _host.Client.RequestClientCredentialsTokenAsync(new ClientCredentialsTokenRequest
            {
                Address = "http://localhost/connect/token", ClientId = client.clientId, ClientSecret = secret, Scope = "server_portal"
            });
            Assert.False(token.IsError, token.Error + " " + token.ErrorDescription);
        }

        await AdminAsync(HttpMethod.Post, "/api/v1/clients", client);
        await AdminAsync(HttpMethod.Put, "/api/v1/clients/" + client.clientId, new { client.clientId, client.clientName, client.clientSecret, client.allowedGrantTypes, client.allowedScopes, claims = new { dept = "sales" } });
        await GetsToken("secret1");
        await AdminAsync(HttpMethod.Put, $"/api/v1/clients/{client.clientId}/enable", true);
        await GetsToken("secret1");
        await GetsToken((string)(await AdminAsync(HttpMethod.Put, $"/api/v1/clients/{client.clientId}/secret"))["model"]["secret"]);
    }

    /// <summary>An API resource's scopes are read; API and identity resources are updated, their claims replaced.</summary>
    [Fact]
    public async Task ApiAndIdentityResourcesAreReadAndUpdated()
    {
        var api = NewName("api");
        var resource = new { name = api, displayName = "Api", scopes = new[] { "server_portal" }, apiSecrets = new[] { "secret1" }, userClaims = new[] { "email" } };
        await AdminAsync(HttpMethod.Post, "/api/v1/apiresources", resource);
        Assert.Equal("server_portal", (string)(await AdminAsync(HttpMethod.Get, $"/api/v1/apiresources/{api}/scopes"))["models"][0]["name"]);
        await AdminAsync(HttpMethod.Put, "/api/v1/apiresources/" + api, resource);
        await AdminAsync(HttpMethod.Put, "/api/v1/apiresources/" + api, resource with { userClaims = new[] { "role" } });
        Assert.Equal(new[] { "role" }, (await AdminAsync(HttpMethod.Get, "/api/v1/apiresources/" + api))["model"]["userClaims"].Values<string>());

        var identity = NewName("identity");
        await AdminAsync(HttpMethod.Post, "/api/v1/identityresources", new { name = identity, displayName = "Identity", userClaims = new[] { "email" } });
        await AdminAsync(HttpMethod.Put, "/api/v1/identityresources/" + identity, new { name = identity, displayName = "Identity", userClaims = new[] { "role" } });
        Assert.Equal(new[] { "role" }, (await AdminAsync(HttpMethod.Get, "/api/v1/identityresources/" + identity))["model"]["userClaims"].Values<string>());
    }
}
