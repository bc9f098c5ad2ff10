using System.Net;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity;
using GrapeCity.Enterprise.Identity.Controllers.Account;
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

// The identity region is process-wide: the CN host's test does not run beside the US host's.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The identity service as the server hosts it (CN), with no licence installed.</summary>
public class UnlicensedCnIdentityHost : IdentityHost
{
    protected override IdentityRegion Region => IdentityRegion.CN;
}

public class SignInBehindLicenceTests : IClassFixture<UnlicensedCnIdentityHost>
{
    private readonly UnlicensedCnIdentityHost _host;

    public SignInBehindLicenceTests(UnlicensedCnIdentityHost host)
    {
        _host = host;
    }

    /// <summary>
    /// The login page sends an unlicensed CN service to register a licence. Behind that check, the
    /// view model Login builds offers the local sign-in, and its form (the antiforgery pair it
    /// carries) signs the admin in and refuses a wrong password.
    /// </summary>
    [Fact]
    public async Task LoginViewAndFormSignInBehindTheLicenceCheck()
    {
        var page = await _host.Client.GetAsync("/Account/Login?returnUrl=%2F");
        Assert.Equal(HttpStatusCode.Redirect, page.StatusCode);
        Assert.StartsWith("/LicenseRegister?ReturnUrl=/", page.Headers.Location.OriginalString);

        using var scope = _host.Services.CreateScope();
        var http = new DefaultHttpContext { RequestServices = scope.ServiceProvider };
        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = http;
        var view = await ActivatorUtilities.CreateInstance<AccountService>(scope.ServiceProvider).BuildLoginViewModelAsync("/");
        Assert.True(view.EnableLocalLogin);
        Assert.False(view.IsExternalLoginOnly);
        Assert.Equal("/", view.ReturnUrl);

        var tokens = scope.ServiceProvider.GetRequiredService<IAntiforgery>().GetAndStoreTokens(http);
        await IdentityServiceTests.SignsInAndRefusesAWrongPasswordAsync(_host, tokens.RequestToken, http.Response.Headers.SetCookie.ToString().Split(';')[0]);
    }
}
