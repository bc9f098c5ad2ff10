/*
 * Signs a user in with an IdentityServer4 cookie after resolving the user through one of several
 * user providers. SignInAsync drives the whole flow: AuthenticateUserAsync picks a user model by
 * provider type, and the model's IsValidUserAsync gates the login. Next the tenant path is filled
 * in, GenerateAuthPropsAsync sets the cookie lifetime and session id, and GenerateAuthTokensAsync
 * fetches tokens through TokenHelper with a named HttpClient. The tokens are stored in the
 * authentication properties before the cookie is issued. The helper keeps no state beyond its
 * injected services.
 */
#nullable enable

using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Exceptions;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Models;
using GrapeCity.Enterprise.Identity.Models.AuthenticationUser;
using GrapeCity.Enterprise.Identity.Services;
using GrapeCity.Enterprise.Identity.Services.License;
using GrapeCity.Enterprise.Identity.SecurityProvider;
using GrapeCity.Enterprise.Identity.Utility;
using IdentityServer4;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Controllers.Account;

/// <summary>
/// Input for SignInAsync. The remember-me flag and the optional external session id shape the
/// cookie, while Context carries the user, provider and tenant data used for both authentication
/// and token generation.
/// </summary>
public class UserSignInContext
{
    public bool RememberLogin { get; set; }
    public string? SessionId { get; set; }
    public TokenGenerationContext Context { get; set; }
}

public class AccountHelper
{
    public const string TrialInfoFilePath = "/cyravex/Server/.trialinfo";
    private readonly IUserManagementService _userService;
    private readonly ITenantManagementService _tenantService;
    private readonly IExternalUserManagementService _extUserService;
    private readonly IExternalUserTokenManagementService _eutmService;
    private readonly ISecurityProviderLoadService _splService;
    private readonly IExternalLoginProviderLoadService _elplService;
    private readonly IConfiguration _configuration;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILicenseInfoService _licenseService;
    private readonly ISystemConfigManagementService _sysConfig;
    private readonly ILogger _logger;

    public AccountHelper(
        IUserManagementService userService,
        ITenantManagementService tenantService,
        IExternalUserManagementService extUserService,
        IExternalUserTokenManagementService eutmService,
        ISecurityProviderLoadService splService,
        IExternalLoginProviderLoadService elplService,
        ILicenseInfoService licenseService,
        IConfiguration configuration,
        IHttpClientFactory httpClientFactory,
        ISystemConfigManagementService sysConfig,
        ILogger logger)
    {
        _userService = userService;
        _tenantService = tenantService;
        _extUserService = extUserService;
        _eutmService = eutmService;
        _splService = splService;
        _elplService = elplService;
        _licenseService = licenseService;
        _configuration = configuration;
        _httpClientFactory = httpClientFactory;
        _sysConfig = sysConfig;
        _logger = logger;
    }

    /// <summary>
    /// Builds an authentication user model for the given provider, or returns null when the
    /// provider cannot be resolved. The result is not validated here; SignInAsync does that through
    /// IsValidUserAsync. Lookup exceptions are logged and swallowed rather than rethrown.
    /// </summary>
    private async Task<AuthenticationUserModel?> AuthenticateUserAsync(UserProviderTypes? providerType, string? providerName, string username, string jwtToken, string extToken, string tenantId)
    {
        AuthenticationUserModel? authUser = null;
        // A null provider type falls back to looking up the user by name under providerName, and a
        // missing user ends with null here.
        if(providerType == null)
        {
            //url doesn't support parameter providerType,get the internal user
            var user= await _userService.FindByNameAsync(username, providerName);
            if (user == null)
            { 
                _logger?.LogWarning($"Get the information of user '{username}' in the user provider '{providerName}' failed.");
                return null;
            }
            authUser = new InternalAuthenticationUserModel(_userService.DbContext, user, tenantId, _tenantService);
            return authUser;
        }

        switch (providerType)
        {
            case UserProviderTypes.Local:
                {
                    //this case the user provider must be local
                    if (!"local".IgnoreCaseEquals(providerName))
                        break;

                    var user = await _userService.FindByNameAsync(username, "local");
                    authUser = new InternalAuthenticationUserModel(_userService.DbContext, user, tenantId, _tenantService);
                    break;
                }
            case UserProviderTypes.SecurityProvider:
                {
                    try
                    {
                        var securityProvider = await _splService.GetProviderAsync(providerName, null);
                        if (securityProvider != null)
                        {
                            // An empty JWT means the caller signed in with the provider's own
                            // external token. Otherwise the JWT model is used, and the security
                            // provider instance is not passed to it.
                            if (string.IsNullOrEmpty(jwtToken))
                            {
                                authUser = new ExternalAuthenticationUserModel(_userService.DbContext, securityProvider,
                                                                               _extUserService, _tenantService, extToken, tenantId);
                            }
                            else
                            {
                                authUser = new JwtTokenAuthenticationUserModel(_userService.DbContext, _extUserService,
                                                                                _tenantService, jwtToken, tenantId);
                            }
                        }
                        else
                        {
                            _logger?.LogWarning($"Get security provider '{providerName}' failed.");
                        }
                    }
                    catch (Exception e)
                    {
                        _logger?.LogWarning(e, $"Get security provider '{providerName}' failed.");
                    }

                    break;
                }
            case UserProviderTypes.ExternalProvider:
            {
                try
                {
                    var externalLoginProvider = await _elplService.GetProviderAsync(providerName);
                    if (externalLoginProvider != null)
                    {
                        // The external provider only has to exist. The user record itself comes
                        // from _userService under that provider name.
                        var user = await _userService.FindByNameAsync(username, providerName);
                        authUser = new InternalAuthenticationUserModel(_userService.DbContext, user, tenantId, _tenantService);
                    }
                    else
                    {
                        _logger?.LogWarning($"Get external login provider '{providerName}' failed.");
                    }
                }
                catch (Exception e)
                {
                    _logger?.LogWarning(e, $"Get external login provider '{providerName}' failed.");
                }

                break;
            }
            case UserProviderTypes.FederationGateway:
            {
                // Federation gateway users are read by name with no check that the provider
                // exists.
                var user = await _userService.FindByNameAsync(username, providerName);
                authUser = new InternalAuthenticationUserModel(_userService.DbContext, user, tenantId, _tenantService);
                break;
            }
        }

        // A provider type with no case above also returns null.
        return authUser;
    }

    /// <summary>
    /// Requests tokens for the context from the address in IdentityServer:Url, using the
    /// "identity-service" named client. An empty result is only logged here; SignInAsync turns it
    /// into an exception.
    /// </summary>
    private async Task<IEnumerable<AuthenticationToken>?> GenerateAuthTokensAsync(TokenGenerationContext context)
    {
        var idSrvUrl = _configuration["IdentityServer:Url"];
        var client = _httpClientFactory.CreateClient("identity-service");
        var authTokens = await TokenHelper.GetTokenAsync(idSrvUrl, context, client, _logger);
        if (authTokens.IsNullOrEmpty())
            _logger?.LogWarning($"Generate token for user '{context.UserName}' in provider '{context.ProviderName}' failed.");

        return authTokens;
    }

    private async Task<AuthenticationProperties> GenerateAuthPropsAsync(bool rememberLogin, string? sid)
    {
        // 下面的AuthenticationProperties可以为验证提供一些特殊参数，比如说将验证信息暂时保存点，下次访问时无须验证等，默认都是传空值
        var authProps = new AuthenticationProperties();
        // The cookie is session-only by default and becomes persistent only when a positive
        // lifetime is computed below.
        authProps.IsPersistent = false;

        if (!string.IsNullOrWhiteSpace(sid))
        {
            // The external session id is kept in the properties' items under this key, and only
            // when it has non-whitespace content.
            authProps.SetString("w.ext_session_id", sid!);
        }

        //计算Cookie有效期
        var securitySettings = await _sysConfig.GetSecuritySettingsAsync();
        // Remember-me applies only when AccountOptions.AllowRememberLogin and the request both
        // allow it, and ?? binds tighter than ?: here. Example: with remember allowed and no
        // configured remember lifetime, the value is 14 days. Without remember and no
        // DefaultCookieLifetime, it is 0.
        var expiration = AccountOptions.AllowRememberLogin && rememberLogin ?
                         securitySettings.CookieLifetimeForRememberLogin ?? 14 :
                         securitySettings.DefaultCookieLifetime ?? 0;
        // Zero or negative lifetimes leave a non-persistent cookie with no explicit expiry. A
        // lifetime of 14 sets ExpiresUtc to now plus 14 days.
        if (expiration > 0)
        {
            authProps.IsPersistent = true;
            authProps.ExpiresUtc = DateTimeOffset.UtcNow.Add(TimeSpan.FromDays(expiration));
        }

        return authProps;
    }

    public async Task SignInAsync(HttpContext httpContext, UserSignInContext signinContext)
    {
        // The same TokenGenerationContext drives both authentication and token generation, and
        // TenantPath is written back into it below.
        var tokenContext = signinContext.Context;
        //1 get user
        var authUser = await AuthenticateUserAsync(tokenContext.ProviderType, tokenContext.ProviderName, tokenContext.UserName, tokenContext.JwtToken, tokenContext.ExtToken, tokenContext.TenantId);
        // An unresolved provider (null model) and a model that fails IsValidUserAsync end in the
        // same plain Exception. The short-circuit keeps IsValidUserAsync from being called on
        // null.
        var b = authUser != null && await authUser.IsValidUserAsync();
        if (b==false)
        {
            throw new Exception($"Authenticate the user '{tokenContext.UserName}' of provider '{tokenContext.ProviderName}' failed.");
        }

        // The tenant path is filled from the tenant record before tokens are requested, because
        // GenerateAuthTokensAsync receives this same context. A missing tenant leaves the path
        // null.
        if (string.IsNullOrEmpty(tokenContext.TenantPath) && !string.IsNullOrEmpty(tokenContext.TenantId))
        {
            tokenContext.TenantPath = (await _tenantService.FindAsync(tokenContext.TenantId))?.Path;
        }

        // The properties are built before token generation so the tokens can be stored into them
        // afterwards.
        var authProps = await GenerateAuthPropsAsync(signinContext.RememberLogin, signinContext.SessionId);

        //generate Token
        var authTokens = await GenerateAuthTokensAsync(tokenContext);

        // A failed token request stops here, before any cookie is written.
        if (authTokens.IsNullOrEmpty())
            throw new TokenGenerateFailedException($"Generate token for user '{tokenContext.UserName}' in provider '{tokenContext.ProviderName}' failed.");
        
        // Storing the tokens in the properties carries them inside the authentication ticket
        // issued below.
        authProps.StoreTokens(authTokens);

        // issue authentication cookie with subject ID and username
        var user = new IdentityServerUser(authUser!.UserId)
        {
            DisplayName = authUser.UserName,
            AdditionalClaims =
                new[] { new System.Security.Claims.Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", authUser.UserName) }
        };

        // IdentityServer4's HttpContext extension issues the sign-in for this user, with the
        // lifetime, session id and tokens set above.
        await httpContext.SignInAsync(user, authProps);
    }
}
