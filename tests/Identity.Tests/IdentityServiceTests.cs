using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Services;
using IdentityModel.Client;
using Newtonsoft.Json.Linq;

public partial class IdentityServiceTests : IClassFixture<IdentityHost>
{
    private readonly IdentityHost _host;

    public IdentityServiceTests(IdentityHost host)
    {
        _host = host;
    }

    internal static Task<TokenResponse> RequestPasswordTokenAsync(IdentityHost host, string userName, string password)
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

    private Task<TokenResponse> RequestPasswordTokenAsync(string userName, string password) => RequestPasswordTokenAsync(_host, userName, password);

    [Fact]
    public async Task PasswordGrantIssuesTokenForTheSeededAdminAndRefusesAWrongPassword()
    {
        var token = await RequestPasswordTokenAsync("admin", "admin");
        Assert.False(token.IsError, token.Error + " " + token.ErrorDescription);
        Assert.False(string.IsNullOrEmpty(token.AccessToken));

        var refused = await RequestPasswordTokenAsync("admin", "wrong-password");
        Assert.True(refused.IsError);
        Assert.Null(refused.AccessToken);
    }

    [Fact]
    public async Task DelegationGrantAndReferenceTokens()
    {
        var token = await RequestPasswordTokenAsync("admin", "admin");

        var delegated = await _host.Client.RequestTokenAsync(new TokenRequest
        {
            Address = "http://localhost/connect/token",
            GrantType = "delegation",
            ClientId = "delegation",
            ClientSecret = SecretGenerator.ConstSecret,
            Parameters = { { "token", token.AccessToken }, { "scope", "server_portal" } }
        });
        Assert.False(delegated.IsError, delegated.Error + " " + delegated.ErrorDescription);

        var refused = await _host.Client.RequestTokenAsync(new TokenRequest
        {
            Address = "http://localhost/connect/token",
            GrantType = "delegation",
            ClientId = "delegation",
            ClientSecret = SecretGenerator.ConstSecret,
            Parameters = { { "token", "not-a-token" }, { "scope", "server_portal" } }
        });
        Assert.Equal("invalid_grant", refused.Error);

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
        Assert.False(reference.IsError);
        Assert.DoesNotContain(".", reference.AccessToken);
    }

    [Fact]
    public async Task AdminAddsAUserWhoCanSignInAndRemovesIt()
    {
        var admin = (await RequestPasswordTokenAsync("admin", "admin")).AccessToken;
        Task<HttpResponseMessage> Send(HttpMethod method, string path, object body = null)
        {
            var request = new HttpRequestMessage(method, path);
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", admin);
            if (body != null)
            {
                request.Content = JsonContent.Create(body);
            }

            return _host.Client.SendAsync(request);
        }

        var noName = JObject.Parse(await (await Send(HttpMethod.Post, "/api/v1/users", new { Email = "alice@example.com", Password = "alice123" })).Content.ReadAsStringAsync());
        Assert.Equal("1002", (string)noName["errors"][0]["code"]);

        var added = JObject.Parse(await (await Send(HttpMethod.Post, "/api/v1/users", new { Username = "alice", Email = "alice@example.com", Password = "alice123" })).Content.ReadAsStringAsync());
        var id = (string)added["model"]["id"];
        Assert.Equal("alice", (string)added["model"]["username"]);
        Assert.False((await RequestPasswordTokenAsync("alice", "alice123")).IsError);

        var duplicate = JObject.Parse(await (await Send(HttpMethod.Post, "/api/v1/users", new { Username = "alice", Email = "other@example.com", Password = "alice123" })).Content.ReadAsStringAsync());
        Assert.Equal("1005", (string)duplicate["errors"][0]["code"]);

        Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Delete, "/api/v1/users/" + id)).StatusCode);
        Assert.True((await RequestPasswordTokenAsync("alice", "alice123")).IsError);
    }

    [Fact]
    public async Task LdapSecurityProviderPlugInSignsInItsUsers()
    {
        const string name = "Open LDAP Security Provider";
        var admin = (await RequestPasswordTokenAsync("admin", "admin")).AccessToken;
        Task<HttpResponseMessage> Send(HttpMethod method, string path, object body)
        {
            var request = new HttpRequestMessage(method, path) { Content = JsonContent.Create(body) };
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", admin);
            return _host.Client.SendAsync(request);
        }

        // The plug-in is found and registered at start, but disabled.
        Assert.True((await RequestPasswordTokenAsync("alice", "alice-pw")).IsError);

        var settings = new object[]
        {
            new { Name = "Server URL", Value = "LDAP://127.0.0.1:3389/dc=example,dc=test" },
            new { Name = "Admin User", Value = "cn=admin,dc=example,dc=test" },
            new { Name = "Admin Password", Value = "admin", ValueType = 3 },
            new { Name = "Admin Groups", Value = "Administrators" },
            new { Name = "User Name", Value = "cn" },
            new { Name = "User Display Name", Value = "displayName" },
            new { Name = "Use member chain rule group search", Value = false, ValueType = 1 },
            new { Name = "Use SSL/TLS", Value = false, ValueType = 1 },
            new { Name = "User Context", Value = "mail" },
        };
        Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Put, "/api/v1/securityproviders/" + System.Uri.EscapeDataString(name), new { ProviderName = name, Settings = settings })).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Post, "/api/v1/securityproviders/enable", new { ProviderNames = new[] { name }, Enable = true })).StatusCode);

        var token = await RequestPasswordTokenAsync("alice", "alice-pw");
        Assert.False(token.IsError, token.Error + " " + token.ErrorDescription);
        Assert.True((await RequestPasswordTokenAsync("alice", "wrong")).IsError);
    }

    [Fact]
    public async Task AdminApiTakesTheAdminsBearerToken()
    {
        var token = await RequestPasswordTokenAsync("admin", "admin");
        var request = new HttpRequestMessage(HttpMethod.Get, "/api/v1/users");
        request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token.AccessToken);
        var response = await _host.Client.SendAsync(request);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Contains("\"admin\"", await response.Content.ReadAsStringAsync());

        var anonymous = await _host.Client.GetAsync("/api/v1/users");
        Assert.NotEqual(HttpStatusCode.OK, anonymous.StatusCode);
    }

    [Fact]
    public async Task LoginPageSignsInWithACookieAndShowsAWrongPassword()
    {
        var page = await _host.Client.GetAsync("/Account/Login?returnUrl=%2F");
        Assert.Equal(HttpStatusCode.OK, page.StatusCode);
        var html = await page.Content.ReadAsStringAsync();
        var antiforgery = System.Text.RegularExpressions.Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        var cookies = string.Join("; ", page.Headers.GetValues("Set-Cookie").Select(c => c.Split(';')[0]));
        await SignsInAndRefusesAWrongPasswordAsync(_host, antiforgery, cookies);
    }

    /// <summary>The login form posted as the page posts it: a wrong password, then the right one.</summary>
    internal static async Task SignsInAndRefusesAWrongPasswordAsync(IdentityHost host, string antiforgery, string cookies)
    {
        Task<HttpResponseMessage> PostLogin(string password)
        {
            // The page posts the password as 'x' + base64[0] + 'x' + base64[1..].
            var encoded = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(password));
            var request = new HttpRequestMessage(HttpMethod.Post, "/Account/Login")
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["__RequestVerificationToken"] = antiforgery,
                    ["Username"] = "admin",
                    ["Password"] = "x" + encoded[0] + "x" + encoded.Substring(1),
                    ["ReturnUrl"] = "/"
                })
            };
            request.Headers.Add("Cookie", cookies);
            return host.Client.SendAsync(request);
        }

        var refused = await PostLogin("wrong-password");
        Assert.Equal(HttpStatusCode.OK, refused.StatusCode);
        Assert.Contains("InvalidUsernameOrPassword", await refused.Content.ReadAsStringAsync());

        var signedIn = await PostLogin("admin");
        Assert.Equal(HttpStatusCode.Redirect, signedIn.StatusCode);
        Assert.Contains(signedIn.Headers.GetValues("Set-Cookie"), c => c.StartsWith(".AspNetCore.Cookies") || c.StartsWith("idsrv"));
    }

    [Fact]
    public async Task ForgotPasswordMailsALinkThatSetsANewPassword()
    {
        var admin = (await RequestPasswordTokenAsync("admin", "admin")).AccessToken;
        using var smtp = new SmtpListener();
        async Task Put(string path, object body)
        {
            var request = new HttpRequestMessage(HttpMethod.Put, path) { Content = JsonContent.Create(body) };
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", admin);
            Assert.Equal(HttpStatusCode.OK, (await _host.Client.SendAsync(request)).StatusCode);
        }

        await Put("/api/v1/sysconfig/security-settings", new { PasswordPolicy = 0, LockedTime = 60, AllowUserResetPassword = true });
        await Put("/api/v1/sysconfig/email-settings", new { ServerAddress = "127.0.0.1", ServerPort = smtp.Port, EnableSSL = false, SenderEmail = "noreply@example.com", SenderName = "Identity", EmailSenderType = 0 });

        var mail = smtp.ReceiveAsync();
        var confirm = await PostForm("/Account/ForgotPassword", new Dictionary<string, string> { ["UserEmail"] = "example@example.com" });
        Assert.Contains("Check your mail", confirm);
        var link = System.Text.RegularExpressions.Regex.Match(await mail.WaitAsync(System.TimeSpan.FromSeconds(30)), "/Account/ResetPassword\\?id=([^&\\s]+)&code=(\\S+)");
        Assert.True(link.Success);

        var reset = await PostForm(link.Value, new Dictionary<string, string>
        {
            ["Id"] = link.Groups[1].Value,
            ["Code"] = link.Groups[2].Value,
            ["NewPassword"] = "Mail3d-Passw0rd",
            ["ConfirmPassword"] = "Mail3d-Passw0rd"
        }, "/Account/ResetPassword");
        Assert.Contains("The password was reset", reset);
        Assert.False((await RequestPasswordTokenAsync("admin", "Mail3d-Passw0rd")).IsError);

        var securityToken = File.ReadAllText(Path.Combine(_host.ContentRoot, "security-token"));
        await Post(new { Token = securityToken, Password = "admin" });
    }

    /// <summary>
    /// Gets the form page for its antiforgery token and cookie, then posts the fields.
    /// </summary>
    private async Task<string> PostForm(string pagePath, Dictionary<string, string> fields, string postPath = null)
    {
        var page = await _host.Client.GetAsync(pagePath);
        Assert.Equal(HttpStatusCode.OK, page.StatusCode);
        var html = await page.Content.ReadAsStringAsync();
        fields["__RequestVerificationToken"] = System.Text.RegularExpressions.Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        var request = new HttpRequestMessage(HttpMethod.Post, postPath ?? pagePath) { Content = new FormUrlEncodedContent(fields) };
        request.Headers.Add("Cookie", string.Join("; ", page.Headers.GetValues("Set-Cookie").Select(c => c.Split(';')[0])));
        var response = await _host.Client.SendAsync(request);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    [Fact]
    public async Task ResetPasswordNeedsTheSecurityTokenAndLoopback()
    {
        var securityToken = File.ReadAllText(Path.Combine(_host.ContentRoot, "security-token"));

        var wrongToken = await Post(new { Token = "not-the-token", Password = "admin" });
        Assert.Equal("1021", (string)wrongToken["errors"][0]["code"]);

        _host.RemoteAddress = IPAddress.Parse("10.1.2.3");
        var remote = await Post(new { Token = securityToken, Password = "admin" });
        _host.RemoteAddress = IPAddress.Loopback;
        Assert.Equal("1022", (string)remote["errors"][0]["code"]);

        var reset = await Post(new { Token = securityToken, Password = "N3w-Passw0rd" });
        Assert.Null(reset["errors"]);
        Assert.False((await RequestPasswordTokenAsync("admin", "N3w-Passw0rd")).IsError);

        await Post(new { Token = securityToken, Password = "admin" });
    }

    private async Task<JObject> Post(object body)
    {
        var response = await _host.Client.PostAsJsonAsync("/api/v1/users/reset-password", body);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JObject.Parse(await response.Content.ReadAsStringAsync());
    }
}
