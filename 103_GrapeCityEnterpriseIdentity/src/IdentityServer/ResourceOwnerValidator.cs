/*
 * Validates IdentityServer4 resource-owner password grants by checking a user against local
 * accounts, security providers, external login providers or federation gateways. On success it
 * sets a GrantValidationResult that carries the user's claims, usually with license-info claims
 * added. ValidateAsync reads the JWT, external token, tenant path and provider name from the raw
 * request. With no provider it tries enabled providers in Ordinal order and stops at the first
 * that accepts the user; otherwise it tries only the named one. Within each kind of user, a
 * one-time external token is preferred over a JWT, and a JWT over a password.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Global;
using GrapeCity.Enterprise.Identity.Models.AuthenticationUser;
using GrapeCity.Enterprise.Identity.SecurityProvider;
using GrapeCity.Enterprise.Identity.Services;
using GrapeCity.Enterprise.Identity.Services.License;
using GrapeCity.Enterprise.Identity.Utility;
using IdentityServer4.Models;
using IdentityServer4.Validation;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Identity.IdentityServer
{
    public class ResourceOwnerValidator : IResourceOwnerPasswordValidator
    {
        /// <summary>
        /// Injected services are held for the validator's lifetime. Every logging call goes through
        /// ?. so a null logger only silences logging.
        /// </summary>
        private readonly IUserManagementService _userService;
        private readonly ISecurityProviderLoadService _splService;
        private readonly ISecurityProviderManagementService _spmService;
        private readonly IExternalLoginProviderLoadService _elplService;
        private readonly ITenantManagementService _tenantService;
        private readonly IExternalUserManagementService _extUserService;
        private readonly IExternalUserTokenManagementService _eutmService;
        private readonly ILicenseInfoService _licenseInfoService;
        private readonly ILogger<ResourceOwnerValidator> _logger;
        /// <summary>
        /// Backs the one-time external tokens that IsValidExtTokenAsync reads through
        /// ExternalTokensManager and deletes once they are redeemed.
        /// </summary>
        private readonly ITmpDataStore _tmpDataStore;
        /// <summary>
        /// Checks the JWTs passed in the jwt token request parameter; used only in
        /// IsValidJwtTokenAsync.
        /// </summary>
        private readonly ITokenValidator _tokenValidator;

        public ResourceOwnerValidator(
            IUserManagementService userService,
            ISecurityProviderLoadService splService,
            ISecurityProviderManagementService spmService,
            IExternalLoginProviderLoadService elplService,
            ITenantManagementService tenantService,
            IExternalUserManagementService extUserService,
            IExternalUserTokenManagementService eutmService,
            ILicenseInfoService licenseInfoService,
            ILogger<ResourceOwnerValidator> logger,
            ITmpDataStore tmpDataStore,
            ITokenValidator tokenValidator
            )
        {
            _userService = userService;
            _splService = splService;
            _spmService = spmService;
            _elplService = elplService;
            _tenantService = tenantService;
            _extUserService = extUserService;
            _eutmService = eutmService;
            _licenseInfoService = licenseInfoService;
            _logger = logger;
            _tmpDataStore = tmpDataStore;
            _tokenValidator = tokenValidator;
        }

        #region IsValidUser

        /// <summary>
        /// Accepts a JWT for a user in two stages: a per-provider-type check that the provider or
        /// user exists, then token validation and a match of the token's name and idp claims
        /// against the request. On success it returns every claim of the token, with no license
        /// claims added; on failure it logs the reason and returns (false, null).
        /// </summary>
        private async Task<(bool, List<Claim>)> IsValidJwtTokenAsync(UserProviderTypes providerType, string providerName, string username, string jwtToken)
        {
            if (string.IsNullOrEmpty(providerName))
            {
                _logger?.LogError($"No valid user provider provided.");
                return (false, null);
            }
            if (string.IsNullOrEmpty(username))
            {
                _logger?.LogError($"No valid user name provided.");
                return (false, null);
            }
            if (string.IsNullOrEmpty(jwtToken))
            {
                _logger?.LogError($"Empty JWT token provided.");
                return (false, null);
            }
            // Provider types not listed in the switch skip the existence checks and go straight to
            // token validation.
            switch (providerType)
            {
                case UserProviderTypes.Local:
                    {
                        // Local users are always looked up in the "local" store, whatever
                        // providerName holds.
                        UserModel user = await _userService.FindByNameAsync(username, "local");
                        if (user == null || !user.Enabled)
                        {
                            _logger?.LogWarning($"Local user '{username}' does not exist, or has been disabled.");
                            return (false, null);
                        }
                        break;
                    }
                // For security providers only the provider's load is checked here; no user record
                // is read at this stage.
                case UserProviderTypes.SecurityProvider:
                    {
                        try
                        {
                            ISecurityProvider provider = await _splService.GetProviderAsync(providerName);
                            if (provider == null)
                            {
                                _logger?.LogWarning($"Security provider '{providerName}' is not loaded.");
                                return (false, null);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing provider load is logged as a warning and treated like a
                            // missing provider, so the exception does not reach the caller.
                            _logger?.LogWarning(ex, $"Get security provider '{providerName}' failed.");
                            return (false, null);
                        }
                        break;
                    }
                case UserProviderTypes.ExternalProvider:
                    {
                        try
                        {
                            IExternalLoginProvider provider = await _elplService.GetProviderAsync(providerName);
                            if (provider == null)
                            {
                                _logger?.LogWarning($"External login provider '{providerName}' is not loaded.");
                                return (false, null);
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger?.LogWarning(ex, $"Get external login provider '{providerName}' failed.");
                            return (false, null);
                        }
                        // External-provider users must both have a loaded provider and an enabled
                        // user record under that provider's name.
                        var user = await _userService.FindByNameAsync(username, providerName);
                        if (user == null || !user.Enabled)
                        {
                            _logger?.LogWarning($"The user '{username}' does not exist in the external login provider '{providerName}', or the user has been disabled.");
                            return (false, null);
                        }
                        break;
                    }
                case UserProviderTypes.FederationGateway:
                    {
                        // Federation gateway users need only an enabled user record; the provider
                        // load is not checked.
                        UserModel user = await _userService.FindByNameAsync(username, providerName);
                        if (user == null || !user.Enabled)
                        {
                            _logger?.LogWarning($"The user '{username}' does not exist in the external provider '{providerName}', or the user has been disabled.");
                            return (false, null);
                        }
                        break;
                    }
            }

            // Signature, issuer and lifetime are checked against this service's own signing keys.
            var jwtT = await _tokenValidator.ValidateAccessTokenAsync(jwtToken);
            // Validation runs only after the per-type checks pass, so a missing user fails before
            // the token is inspected.
            if (jwtT.IsError)
            {
                _logger?.LogError($"The provided JWT token is not valid: {jwtT.Error}.");
                return (false, null);
            }
            // Claim types are matched case-insensitively, and the first claim of each type wins.
            var nameClaim = jwtT.Claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals("name"))?.Value;
            var idpClaim = jwtT.Claims.FirstOrDefault(c => c.Type.IgnoreCaseEquals("idp"))?.Value;
            // The name comparison is ordinal and case-sensitive, but the idp comparison ignores
            // case. For example, username "alice" with idp "Local" passes for provider "local",
            // while name claim "Alice" fails.
            if (username == nameClaim && providerName.IgnoreCaseEquals(idpClaim))
            {
                return (true, jwtT.Claims.ToList());
            }
            else
            {
                _logger?.LogError($"The provided JWT token does not match the request user's information.");
                return (false, null);
            }
        }

        /// <summary>
        /// Redeems an external token stored in the temporary data store. The token must exist, must
        /// match the requested provider, username and user id, and the user must belong to the
        /// tenant. On success the token is deleted and internal-user claims plus license claims are
        /// returned.
        /// </summary>
        private async Task<(bool, List<Claim>)> IsValidExtTokenAsync(UserProviderTypes providerType, string providerName, string username, string tenantPath, string extToken)
        {
            if (string.IsNullOrEmpty(providerName))
            {
                _logger?.LogError($"No valid user provider provided.");
                return (false, null);
            }
            if (string.IsNullOrEmpty(username))
            {
                _logger?.LogError($"No valid user name provided.");
                return (false, null);
            }
            if (string.IsNullOrEmpty(extToken))
            {
                _logger?.LogError($"Empty external token provided.");
                return (false, null);
            }

            // GetAsync returns null for an unknown token, which is reported as a missing token.
            ExternalTokensManager extTokenMgr = new ExternalTokensManager(_tmpDataStore);
            ExternalTokenInfo extTokenInfo = await extTokenMgr.GetAsync(extToken);
            if (extTokenInfo == null)
            {
                _logger?.LogError($"Invalid external token provided, the external token does not exist.");
                return (false, null);
            }

            // Only the ExternalProvider type requires a loaded provider; a FederationGateway
            // caller skips this check.
            if (providerType == UserProviderTypes.ExternalProvider)
            {
                try
                {
                    IExternalLoginProvider provider = await _elplService.GetProviderAsync(providerName);
                    if (provider == null)
                    {
                        _logger?.LogWarning($"External login provider '{providerName}' is not loaded.");
                        return (false, null);
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogWarning(ex, $"Get external login provider '{providerName}' failed.");
                    return (false, null);
                }
            }

            UserModel user = await _userService.FindByNameAsync(username, providerName);
            if (user != null)
            {
                // All three stored fields must match, and the provider and username comparisons
                // are ordinal. A token issued for "Bob" fails for a request naming "bob".
                if (providerName != extTokenInfo.Provider || username != extTokenInfo.UserName || extTokenInfo.UserId != user.Id)
                {
                    _logger?.LogError($"The provided external token does not match the request user's information.");
                    return (false, null);
                }

                // If the user is not in the tenant, control falls through to the generic "cannot
                // find" error below and the token stays stored.
                var tenantUser = await IsValidTenantUserAsync(user, tenantPath);
                if (tenantUser.Item1)
                {
                    // The token is deleted before claims are built, so it cannot be redeemed twice
                    // even if a later step throws.
                    await extTokenMgr.DeleteAsync(extToken);

                    InternalAuthenticationUserModel authUser = new InternalAuthenticationUserModel(_userService.DbContext, user, tenantUser.Item2, _tenantService);
                    IEnumerable<Claim> claims = await authUser.ExtractClaimsAsync();
                    IEnumerable<Claim> licenseInfoClaims = await new LicenseInfoClaimsExtractor(_licenseInfoService, claims).ExtractClaimsAsync();
                    return (true, claims.Concat(licenseInfoClaims).ToList());
                }
            }

            _logger?.LogError($"Can not find the user information matched the provided external token.");
            return (false, null);
        }

        /// <summary>
        /// Checks a local user by password when no JWT is given. Otherwise the JWT must validate
        /// with idp "local", and the password is then ignored.
        /// </summary>
        private async Task<bool> IsValidLocalUserAsync(UserModel user, string password, string jwtToken)
        {
            if (string.IsNullOrEmpty(jwtToken))
            {
                return user.VerifyPassword(password);
            }
            else
            {
                var (result, _) = await IsValidJwtTokenAsync(UserProviderTypes.Local, "local", user.Username, jwtToken);
                return result;
            }
        }

        /// <summary>
        /// Resolves the tenant for a security-provider user from the organizations that the
        /// provider reports for the token. The result is (valid, tenantId).
        /// </summary>
        private async Task<(bool, string)> IsValidSecurityProviderTenantAsync(ISecurityProvider provider, string token, string tenantPath)
        {
            // An empty or whitespace path, or the global tenant's path, maps to the global tenant
            // without asking the provider.
            if (string.IsNullOrWhiteSpace(tenantPath) || tenantPath == Consts.GlobalTenant.Path)
            {
                return (true, Consts.GlobalTenant.Id);
            }

            string tenantId = await _tenantService.FindTenantIdByPathAsync(tenantPath);
            if (string.IsNullOrEmpty(tenantId))
            {
                _logger?.LogError($"Tenant '{tenantPath}' does not exist.");
                return (false, null);
            }

            // Membership comes from the provider's own organization list for this token rather
            // than from the local tenant store.
            IEnumerable<string> paths = (await provider.GetUserOrganizationsAsync(token)).ReviseTenantPaths();

            // The requested path must appear in the provider's list, ignoring case; an empty or
            // null list rejects every non-global tenant.
            if (paths.IsNullOrEmpty() || !paths.Any(p => p.IgnoreCaseEquals(tenantPath)))
            {
                _logger?.LogError($"Invalid security provider organization detected, user does not belongs to organization '{tenantPath}'.");
                return (false, null);
            }

            return (true, tenantId);
        }

        /// <summary>
        /// Resolves the tenant for a user identified only by id. Membership is checked in the
        /// external-user store rather than by the provider. This overload has no global-tenant
        /// shortcut, so every path, empty or not, goes through FindTenantIdByPathAsync.
        /// </summary>
        private async Task<(bool, string)> IsValidSecurityProviderTenantAsync(string userId, string providerName, string tenantPath)
        {
            string tenantId = await _tenantService.FindTenantIdByPathAsync(tenantPath);
            if (string.IsNullOrEmpty(tenantId))
            {
                _logger?.LogError($"Tenant '{tenantPath}' does not exist.");
                return (false, null);
            }

            bool isInOrg = await _extUserService.IsExternalUserInOrganizationAsync(userId, providerName, tenantId);
            // The tenant id is returned even when isInOrg is false; callers check the flag before
            // using it.
            return (isInOrg, tenantId);
        }

        /// <summary>
        /// Checks that a stored user belongs to the tenant named by path and returns (true,
        /// tenantId) when it does. An empty or whitespace path, or the global path, is always
        /// accepted as the global tenant.
        /// </summary>
        private async Task<(bool, string)> IsValidTenantUserAsync(UserModel user, string tenantPath)
        {
            if (string.IsNullOrWhiteSpace(tenantPath) || tenantPath == Consts.GlobalTenant.Path)
            {
                return (true, Consts.GlobalTenant.Id);
            }

            string tenantId = await _tenantService.FindTenantIdByPathAsync(tenantPath);
            if (string.IsNullOrEmpty(tenantId))
            {
                _logger?.LogWarning($"Organization '{tenantPath}' does not exist.");
                return (false, null);
            }

            // Membership is read from the tenant store by tenant id and user id, not by name.
            bool isTenantUser = await _tenantService.HasTenantUserAsync(tenantId, user.Id);
            if (!isTenantUser)
            {
                _logger?.LogWarning($"User '{user.Username}' does not belong to organization '{tenantPath}'.");
                return (false, null);
            }

            return (true, tenantId);
        }

        /// <summary>
        /// Rebuilds a security-provider user from a token that the client already holds. The
        /// provider must accept the token, and the tenant must pass the organization check. The
        /// username is only used for the empty check and for logging.
        /// </summary>
        private async Task<(bool, ExternalAuthenticationUserModel)> TryRetrieveSecurityProviderUserAsync(string providerName, string username, string extToken, object customParam)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(extToken))
            {
                return (false, null);
            }

            ISecurityProvider provider = null;
            try
            {
                provider = await _splService.GetProviderAsync(providerName);
            }
            catch (Exception ex)
            {
                // A failed provider load is logged only at debug level and leaves provider null,
                // so the method returns (false, null).
                _logger?.LogDebug(ex, $"Get security provider '{providerName}' failed.");
            }

            if (provider != null)
            {
                try
                {
                    if (!string.IsNullOrEmpty(extToken))
                    {
                        var valid = await provider.ValidateTokenAsync(extToken);
                        if (!valid)
                        {
                            _logger?.LogError($"Invalid token of security provider '{providerName}' detected.");
                            return (false, null);
                        }

                        // customParam is cast with as, so a value of any other type gives a null
                        // tenant path, which the tenant check treats as the global tenant.
                        var customDic = customParam as Dictionary<string, string>;
                        var tenantPath = customDic != null && customDic.ContainsKey(TokenHelper.KeyTenantPath) ? customDic[TokenHelper.KeyTenantPath] : null;
                        var (tenantValid, tenantId) = await IsValidSecurityProviderTenantAsync(provider, extToken, tenantPath);

                        if (tenantValid)
                        {
                            // The returned model keeps the token and the resolved tenant id so
                            // that later claim extraction can use them.
                            return (true, new ExternalAuthenticationUserModel(_userService.DbContext, provider, _extUserService, _tenantService, extToken, tenantId));
                        }

                    }
                    else
                    {
                        _logger?.LogError($"Security provider '{providerName}' generated an empty token.");
                        return (false, null);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from token validation or the tenant check are logged and end in
                    // (false, null) instead of propagating.
                    _logger?.LogError(ex, $"Authenticate security provider '{providerName}' user '{username}' failed.");
                }
            }

            return (false, null);
        }

        /// <summary>
        /// Authenticates with a username and password by asking the security provider to generate a
        /// token. The token is then checked by the same provider and the tenant is resolved from
        /// its organizations. customParam, which still carries the tenant path, is passed through
        /// to GenerateTokenAsync.
        /// </summary>
        private async Task<(bool, ExternalAuthenticationUserModel)> TryLoginSecurityProviderUserAsync(string providerName, string username, string password, object customParam)
        {
            ISecurityProvider provider = null;
            try
            {
                provider = await _splService.GetProviderAsync(providerName);
            }
            catch (Exception ex)
            {
                _logger?.LogDebug(ex, $"Get security provider '{providerName}' failed.");
            }

            if (provider != null)
            {
                try
                {
                    // A null or empty token is treated as a failed login rather than an error.
                    string token = await provider.GenerateTokenAsync(username, password, customParam);
                    if (!string.IsNullOrEmpty(token))
                    {
                        var valid = await provider.ValidateTokenAsync(token);
                        if (!valid)
                        {
                            _logger?.LogError($"Invalid token of security provider '{providerName}' detected.");
                            return (false, null);
                        }

                        var customDic = customParam as Dictionary<string, string>;
                        var tenantPath = customDic != null && customDic.ContainsKey(TokenHelper.KeyTenantPath) ? customDic[TokenHelper.KeyTenantPath] : null;
                        var (tenantValid, tenantId) = await IsValidSecurityProviderTenantAsync(provider, token, tenantPath);

                        if (tenantValid)
                        {
                            return (true, new ExternalAuthenticationUserModel(_userService.DbContext, provider, _extUserService, _tenantService, token, tenantId));
                        }

                    }
                    else
                    {
                        _logger?.LogError($"Security provider '{providerName}' generated an empty token.");
                        return (false, null);
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, $"Authenticate security provider '{providerName}' user '{username}' failed.");
                }
            }

            return (false, null);
        }

        /// <summary>
        /// Checks a security-provider user in a fixed order: external token, then JWT, then
        /// password. Whichever credential is present first decides the result, so a failing
        /// external token or JWT never falls back to the password. Failure returns an empty claim
        /// sequence, not null.
        /// </summary>
        private async Task<(bool, IEnumerable<Claim>)> IsValidSecurityProviderUserAsync(string providerName, string username, string password, Dictionary<string, string> customParam, string extToken, string jwtToken)
        {
            if (!string.IsNullOrWhiteSpace(extToken))
            {
                var sps = await TryRetrieveSecurityProviderUserAsync(providerName, username, extToken, customParam);
                // The user model must also pass IsValidUserAsync before claims are extracted.
                bool checkExtToken = sps.Item1 && sps.Item2 != null && await sps.Item2.IsValidUserAsync();
                if (checkExtToken)
                {
                    IEnumerable<Claim> claims = await sps.Item2.ExtractClaimsAsync();
                    // License claims are derived from the user's claims and appended after them.
                    IEnumerable<Claim> licenseInfoClaims = await new LicenseInfoClaimsExtractor(_licenseInfoService, claims).ExtractClaimsAsync();
                    claims = claims.Concat(licenseInfoClaims);
                    return (true, claims);
                }
                return (false, Enumerable.Empty<Claim>());
            }

            if (!string.IsNullOrWhiteSpace(jwtToken))
            {
                var jwtRst = await IsValidJwtTokenAsync(UserProviderTypes.SecurityProvider, providerName, username, jwtToken);
                if (jwtRst.Item1)
                {
                    string tenantPath = customParam != null && customParam.ContainsKey(TokenHelper.KeyTenantPath) ? customParam[TokenHelper.KeyTenantPath] : null;
                    // The JWT's sub claim is used as the external user id for the organization
                    // check; a missing sub passes null.
                    var subClaim = jwtRst.Item2.FirstOrDefault(c => c.Type.IgnoreCaseEquals("sub"))?.Value;
                    // This call uses the id-based overload, so membership comes from the
                    // external-user store, not from the provider.
                    var (tenantValid, tenantId) = await IsValidSecurityProviderTenantAsync(subClaim, providerName, tenantPath);

                    if (tenantValid)
                    {
                        // The user model is built from the raw JWT and the resolved tenant id, and
                        // must still pass IsValidUserAsync.
                        var authUser = new JwtTokenAuthenticationUserModel(_userService.DbContext, _extUserService, _tenantService, jwtToken, tenantId);
                        bool valid = await authUser.IsValidUserAsync();
                        if (valid)
                        {
                            IEnumerable<Claim> claims = await authUser.ExtractClaimsAsync();
                            IEnumerable<Claim> licenseInfoClaims = await new LicenseInfoClaimsExtractor(_licenseInfoService, claims).ExtractClaimsAsync();
                            claims = claims.Concat(licenseInfoClaims);
                            return (true, claims);
                        }
                    }
                }
                return (false, Enumerable.Empty<Claim>());
            }

            var rst = await TryLoginSecurityProviderUserAsync(providerName, username, password, customParam);
            if (rst.Item1 && rst.Item2 != null && await rst.Item2.IsValidUserAsync())
            {
                IEnumerable<Claim> claims = await rst.Item2.ExtractClaimsAsync();
                IEnumerable<Claim> licenseInfoClaims = await new LicenseInfoClaimsExtractor(_licenseInfoService, claims).ExtractClaimsAsync();
                claims = claims.Concat(licenseInfoClaims);
                return (true, claims);
            }

            return (false, Enumerable.Empty<Claim>());
        }

        /// <summary>
        /// Checks an external-provider or federation-gateway user by external token first, then by
        /// JWT. With neither token the method returns false, because no password path exists for
        /// these users.
        /// </summary>
        private async Task<(bool, IEnumerable<Claim>)> IsValidExternalUserAsync(UserProviderTypes providerType, string providerName, string username, string tenantPath, string extToken, string jwtToken)
        {
            if (!string.IsNullOrEmpty(extToken))
            {
                var rst = await IsValidExtTokenAsync(providerType, providerName, username, tenantPath, extToken);
                return (rst.Item1, rst.Item2);
            }

            if (!string.IsNullOrEmpty(jwtToken))
            {
                // A valid JWT is followed by a user lookup, a tenant check and the user model's
                // own IsValidUserAsync before claims are issued.
                var jtRst = await IsValidJwtTokenAsync(providerType, providerName, username, jwtToken);
                if (jtRst.Item1)
                {
                    var user = await _userService.FindByNameAsync(username, providerName);
                    if (user != null)
                    {
                        var tenantUser = await IsValidTenantUserAsync(user, tenantPath);
                        if (tenantUser.Item1)
                        {
                            var authUser = new InternalAuthenticationUserModel(_userService.DbContext, user, tenantUser.Item2, _tenantService);
                            bool valid = await authUser.IsValidUserAsync();
                            if (valid)
                            {
                                IEnumerable<Claim> userClaims = await authUser.ExtractClaimsAsync();
                                // License claims here are derived from the JWT's claims, while the
                                // user's own claims come from the internal user model.
                                IEnumerable<Claim> licenseInfoClaims = await new LicenseInfoClaimsExtractor(_licenseInfoService, jtRst.Item2).ExtractClaimsAsync();
                                return (true, userClaims.Concat(licenseInfoClaims).ToList());
                            }
                        }
                    }
                }
            }

            return (false, Enumerable.Empty<Claim>());
        }

        #endregion

        /// <summary>
        /// Collects the raw request parameters other than grant type, username, password, JWT,
        /// external token and provider, ignoring case. These extras go to security providers as
        /// custom parameters. The tenant path is not filtered, so it reaches them through this
        /// dictionary. Returns null instead of an empty dictionary.
        /// </summary>
        private Dictionary<string, string> GetCustomContext(ValidatedTokenRequest request)
        {
            var filterKeys = new string[] { TokenHelper.KeyGrantType, TokenHelper.KeyUserName, TokenHelper.KeyPassword, TokenHelper.KeyJwtToken, TokenHelper.KeyExternalToken, TokenHelper.KeyProvider };
            // The NameValueCollection indexer joins repeated values with commas, so a key sent
            // twice yields one comma-separated string.
            var outDictionary = request.Raw.AllKeys.Where(k => !filterKeys.Contains(k, StringComparer.OrdinalIgnoreCase))
                  .ToDictionary(k => k, k => request.Raw[k]);

            if (!outDictionary.Any())
            {
                return null;
            }

            return outDictionary;
        }

        /// <summary>
        /// IdentityServer4 entry point for the password grant. It sets context.Result to a success
        /// for the first check that accepts the user, or to an InvalidRequest error when none does.
        /// Raw parameters are read once here and passed down to the helpers.
        /// </summary>
        public async Task ValidateAsync(ResourceOwnerPasswordValidationContext context)
        {
            string jwtToken = context.Request.Raw.Get(TokenHelper.KeyJwtToken);
            string extToken = context.Request.Raw.Get(TokenHelper.KeyExternalToken);
            string tenantPath = context.Request.Raw.Get(TokenHelper.KeyTenantPath);
            string providerName = context.Request.Raw.Get(TokenHelper.KeyProvider);

            if (string.IsNullOrEmpty(providerName))
            {
                // Only enabled providers are tried, lowest Ordinal first, so the order decides
                // which provider claims a username present in several.
                IOrderedEnumerable<SecurityProviderModel> providers = (await _spmService.FindEnabledAsync()).OrderBy(sp => sp.Ordinal);
                foreach (SecurityProviderModel provider in providers)
                {
                    // The provider named "local", matched ignoring case, means the built-in user
                    // store rather than a loaded security provider.
                    if (string.Equals(provider.ProviderName, "local", StringComparison.OrdinalIgnoreCase))
                    {
                        UserModel user = await _userService.FindByNameAsync(context.UserName, "local");
                        // A missing user or a bad credential does not stop the loop; the next
                        // provider is tried.
                        if (user != null && await IsValidLocalUserAsync(user, context.Password, jwtToken))
                        {
                            var tenantUser = await IsValidTenantUserAsync(user, tenantPath);
                            if (tenantUser.Item1)
                            {
                                InternalAuthenticationUserModel authUser = new InternalAuthenticationUserModel(_userService.DbContext, user, tenantUser.Item2, _tenantService);
                                bool valid = await authUser.IsValidUserAsync();
                                if(valid)
                                {
                                    var claims = await authUser.ExtractClaimsAsync();
                                    var licenseInfoClaims = await new LicenseInfoClaimsExtractor(_licenseInfoService, claims).ExtractClaimsAsync();

                                    // The subject is the local user id, the authentication method
                                    // is "custom" and the identity provider is "local".
                                    context.Result = new GrantValidationResult(user.Id, "custom", claims.Concat(licenseInfoClaims), "local");
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The custom parameters are recomputed for each provider because they are
                        // passed on to that provider.
                        var customParam = GetCustomContext(context.Request);
                        var userCheck = await IsValidSecurityProviderUserAsync(provider.ProviderName, context.UserName, context.Password,
                            customParam, extToken, jwtToken);
                        if (userCheck.Item1)
                        {
                            var claims = userCheck.Item2;
                            // The subject comes from the returned claims and is matched ordinally
                            // and case-sensitively. A missing sub claim gives a null subject.
                            string sub = claims.FirstOrDefault(c => c.Type.Equals("sub"))?.Value;

                            context.Result = new GrantValidationResult(sub, "custom", claims, provider.ProviderName);
                            return;
                        }
                        else
                        {
                            // This second attempt accepts the JWT on its own and returns its
                            // claims unchanged, without license claims. An empty jwtToken makes it
                            // return false at once, so password-only requests move on to the next
                            // provider.
                            var jwtRst = await IsValidJwtTokenAsync(UserProviderTypes.SecurityProvider, provider.ProviderName, context.UserName, jwtToken);
                            if (jwtRst.Item1)
                            {
                                string sub = jwtRst.Item2.FirstOrDefault(c => c.Type == "sub")?.Value;
                                context.Result = new GrantValidationResult(sub, "custom", jwtRst.Item2, provider.ProviderName);
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                // With an explicit provider, only that provider's paths run; there is no fallback
                // to other providers.
                if (string.Equals(providerName, "local", StringComparison.OrdinalIgnoreCase))
                {
                    UserModel user = await _userService.FindByNameAsync(context.UserName, "local");
                    if (user != null && await IsValidLocalUserAsync(user, context.Password, jwtToken))
                    {
                        var tenantUser = await IsValidTenantUserAsync(user, tenantPath);
                        if (tenantUser.Item1)
                        {
                            InternalAuthenticationUserModel authUser = new InternalAuthenticationUserModel(_userService.DbContext, user, tenantUser.Item2, _tenantService);
                            bool valid = await authUser.IsValidUserAsync();
                            if (valid)
                            {
                                var claims = await authUser.ExtractClaimsAsync();
                                var licenseInfoClaims = await new LicenseInfoClaimsExtractor(_licenseInfoService, claims).ExtractClaimsAsync();

                                context.Result = new GrantValidationResult(user.Id, "custom", claims.Concat(licenseInfoClaims), "local");
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // A named non-local provider is tried first as a security provider, then as an
                    // external provider, then as a federation gateway.
                    var customParam = GetCustomContext(context.Request);
                    var spuRst = await IsValidSecurityProviderUserAsync(providerName, context.UserName, context.Password,
                        customParam, extToken, jwtToken);
                    if (spuRst.Item1)
                    {
                        var claims = spuRst.Item2;
                        string sub = claims.FirstOrDefault(c => c.Type == "sub")?.Value;

                        context.Result = new GrantValidationResult(sub, "custom", spuRst.Item2, providerName);
                        return;
                    }
                    else
                    {
                        var euRst = await IsValidExternalUserAsync(UserProviderTypes.ExternalProvider, providerName, context.UserName,
                            tenantPath, extToken, jwtToken);
                        // The FederationGateway attempt differs mainly in skipping the
                        // loaded-provider check. A name whose external login provider is not
                        // loaded can therefore still succeed through this second attempt.
                        if (!euRst.Item1)
                        {
                            euRst = await IsValidExternalUserAsync(UserProviderTypes.FederationGateway, providerName, context.UserName,
                             tenantPath, extToken, jwtToken);
                        }

                        if (euRst.Item1)
                        {
                            string sub = euRst.Item2.FirstOrDefault(c => c.Type == "sub")?.Value;
                            context.Result = new GrantValidationResult(sub, "custom", euRst.Item2, providerName);
                            return;
                        }
                    }
                }
            }

            // The tenant path is trimmed of spaces and slashes before testing. "/" gives the short
            // message, while "/org1/" becomes "org1" and gives the longer one.
            string errMsg = string.IsNullOrEmpty(tenantPath?.Trim(' ', '/')) ?
                "Invalid username or password." :
                "Invalid username or password, or the user does not exist in the specified organization.";
            // Every failure ends here with the same InvalidRequest error. The specific reason was
            // already logged by the helper that rejected the request.
            context.Result = new GrantValidationResult(TokenRequestErrors.InvalidRequest, errMsg);

            // Logged once per failed request, after all attempts have been made.
            _logger?.LogError($"Issue token failed. {errMsg}.");
        }

    }
}
