using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;
using GrapeCity.Enterprise.Identity.SecurityProvider;

namespace IdentityPlugins.Tests;

/// <summary>
/// The OpenLDAP security provider against slapd started by .ci/slapd (ldap://127.0.0.1:3389,
/// users and groups from ldap/users.ldif).
/// </summary>
public class LdapSecurityProviderTests
{
    private static List<ConfigurationItem> Settings(string adminPassword = "admin") => new()
    {
        new ConfigurationItem { Name = "Server URL", Value = "LDAP://127.0.0.1:3389/dc=example,dc=test" },
        new ConfigurationItem { Name = "Admin User", Value = "cn=admin,dc=example,dc=test" },
        new ConfigurationItem { Name = "Admin Password", ValueType = ConfigurationItemValueType.Password, Value = adminPassword },
        new ConfigurationItem { Name = "Admin Groups", Value = "Administrators" },
        new ConfigurationItem { Name = "User Name", Value = "cn" },
        new ConfigurationItem { Name = "User Display Name", Value = "displayName" },
        new ConfigurationItem { Name = "Use member chain rule group search", ValueType = ConfigurationItemValueType.Boolean, Value = false },
        new ConfigurationItem { Name = "Use SSL/TLS", ValueType = ConfigurationItemValueType.Boolean, Value = false },
        new ConfigurationItem { Name = "User Context", Value = "mail" },
    };

    private static Task<ISecurityProvider> CreateAsync(string adminPassword = "admin") =>
        new OpenLdapSecurityProviderFactory().CreateAsync(Settings(adminPassword), null);

    [Fact]
    public async Task Login_ReadsNestedGroupsAsRoles_MapsAdminGroup_AndReadsContext()
    {
        var provider = await CreateAsync();

        var token = await provider.GenerateTokenAsync("alice", "alice-pw");

        Assert.NotNull(token);
        Assert.True(await provider.ValidateTokenAsync(token));
        var roles = await provider.GetUserRolesAsync(token);
        Assert.Equal(new[] { "Administrators", "Sales", "Staff", "administrator" }, roles.OrderBy(r => r, StringComparer.Ordinal));
        Assert.Equal(new[] { "Administrators", "Sales", "Staff" }, await provider.GetUserOrganizationsAsync(token));
        var descriptor = await provider.GetUserDescriptorAsync(token);
        Assert.Equal("alice", descriptor.ExternalUserId);
        Assert.Equal("Alice Smith", descriptor.ExternalUserName);
        Assert.Equal("Open LDAP Security Provider", descriptor.ExternalProvider);
        var context = await provider.GetUserContextAsync(token);
        Assert.Equal("alice@example.test", await context.GetValueAsync("mail"));
    }

    [Fact]
    public async Task LoginByUid_UserOutsideAdminGroups_GetsOnlyOwnGroup()
    {
        var provider = await CreateAsync();

        var token = await provider.GenerateTokenAsync("bjones", "bob-pw");

        Assert.Equal(new[] { "Support" }, await provider.GetUserRolesAsync(token));
        // Without a display name the user name stands in for it.
        var descriptor = await provider.GetUserDescriptorAsync(token);
        Assert.Equal("bob", descriptor.ExternalUserName);
    }

    [Fact]
    public async Task WrongPasswordOrUnknownUser_IsRefused()
    {
        var provider = await CreateAsync();

        Assert.Null(await provider.GenerateTokenAsync("alice", "wrong"));
        Assert.Null(await provider.GenerateTokenAsync("nobody", "alice-pw"));
        Assert.False(await provider.ValidateTokenAsync("not a ticket"));
    }

    [Fact]
    public async Task TicketTheProviderDidNotIssue_IsRefused()
    {
        var provider = await CreateAsync();

        // The "user|data" text of a ticket, base64 encoded, but not made by the provider.
        var ticket = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("alice|"));

        Assert.False(await provider.ValidateTokenAsync(ticket));
        Assert.Empty(await provider.GetUserRolesAsync(ticket));
        Assert.Null(await provider.GetUserDescriptorAsync(ticket));
    }

    [Fact]
    public async Task ServerLoadsTheProvider_DirectoryUserGetsATokenWithRolesAndMail_WrongPasswordIsRefused()
    {
        await using var server = await Server.Tests.ServerProcess.StartAsync();
        using var admin = await server.AdminClientAsync();
        const string name = "Open LDAP Security Provider";
        Assert.Equal(HttpStatusCode.OK, (await admin.PutAsJsonAsync("/api/v1/securityproviders/" + Uri.EscapeDataString(name), new { ProviderName = name, Settings = Settings() })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await admin.PostAsJsonAsync("/api/v1/securityproviders/enable", new { ProviderNames = new[] { name }, Enable = true })).StatusCode);
        // The directory's mail reaches the token through a user property of that name.
        Assert.Equal(HttpStatusCode.OK, (await admin.PostAsJsonAsync("/api/v1/customizeproperties", new { Name = "mail" })).StatusCode);

        var response = await server.RequestTokenAsync("alice", "alice-pw");

        var body = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, body + string.Join("\n", server.Output.TakeLast(20)));
        var claims = new JwtSecurityTokenHandler().ReadJwtToken(JsonDocument.Parse(body).RootElement.GetProperty("access_token").GetString()).Claims.ToList();
        Assert.Equal("Alice Smith", claims.Single(c => c.Type == "name").Value);
        Assert.Equal(name, claims.Single(c => c.Type == "idp").Value);
        Assert.Contains(claims, c => c.Type == "role" && c.Value == "administrator");
        Assert.Equal("alice@example.test", claims.Single(c => c.Type == "mail").Value);
        Assert.Equal(HttpStatusCode.BadRequest, (await server.RequestTokenAsync("alice", "wrong")).StatusCode);
    }

    [Fact]
    public async Task WrongAdminPassword_FailsWhenProviderIsCreated()
    {
        await Assert.ThrowsAsync<ProviderException>(() => CreateAsync("wrong"));
    }
}
