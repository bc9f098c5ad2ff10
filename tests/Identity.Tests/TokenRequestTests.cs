using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Services;
using IdentityModel.Client;
using Microsoft.IdentityModel.Tokens;

/// <summary>The token endpoint's own request parameters: a JWT in place of the password, and the access token lifetime.</summary>
public partial class IdentityServiceTests
{
    private Task<TokenResponse> RequestTokenAsync(string password, params (string Name, string Value)[] parameters)
    {
        var request = new PasswordTokenRequest
        {
            Address = "http://localhost/connect/token",
            ClientId = TokenHelper.ClientId,
            ClientSecret = SecretGenerator.ConstSecret,
            Scope = "openid profile server_portal",
            UserName = "admin",
            Password = password
        };
        foreach (var (name, value) in parameters)
        {
            request.Parameters.Add(name, value);
        }

        return _host.Client.RequestPasswordTokenAsync(request);
    }

    [Fact]
    public async Task JwtInPlaceOfThePasswordMustBeOneTheServiceIssued()
    {
        // The password is not read when a JWT comes with the request.
        var issued = (await RequestPasswordTokenAsync("admin", "admin")).AccessToken;
        var accepted = await RequestTokenAsync("token", (TokenHelper.KeyProvider, "local"), (TokenHelper.KeyJwtToken, issued));
        Assert.False(accepted.IsError, accepted.Error + " " + accepted.ErrorDescription);

        // The same user and provider claims, signed with a key the service does not hold.
        var claims = new JwtSecurityTokenHandler().ReadJwtToken(issued).Claims;
        var credentials = new SigningCredentials(new RsaSecurityKey(RSA.Create(2048)), SecurityAlgorithms.RsaSha256);
        var other = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(null, null, claims, null, null, credentials));
        var refused = await RequestTokenAsync("token", (TokenHelper.KeyProvider, "local"), (TokenHelper.KeyJwtToken, other));
        Assert.True(refused.IsError);
    }

    [Fact]
    public async Task AccessTokenLifetimeParameterStaysWithinTheClientsLifetime()
    {
        Assert.Equal(600, (await RequestTokenAsync("admin", ("access-token-lifetime", "600"))).ExpiresIn);
        Assert.Equal(3600, (await RequestTokenAsync("admin", ("access-token-lifetime", "315360000"))).ExpiresIn);
        var notANumber = await RequestTokenAsync("admin", ("access-token-lifetime", "an hour"));
        Assert.False(notANumber.IsError, notANumber.Error + " " + notANumber.ErrorDescription);
        Assert.Equal(3600, notANumber.ExpiresIn);
    }
}
