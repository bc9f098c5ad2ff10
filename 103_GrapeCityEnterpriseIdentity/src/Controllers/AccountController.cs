/*
 * Serves the account pages of an IdentityServer4-based sign-in server: password login against
 * local and security-provider accounts, external and SSO callbacks, tenant selection, logout and
 * single logout, forgotten and reset passwords, and trial or licence registration before first
 * login. Every successful path ends in the private LoginToTenantAsync, which signs the user in
 * through AccountHelper for one tenant (or none) and then redirects. When a user could enter
 * several tenants, a UserLoginSessionInfo is parked in the shared temporary store for 15 minutes,
 * and the LoginToTenant view posts its key back. Errors that must survive a redirect are parked
 * the same way as a UserLoginError and read back by the Login GET through its ule value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using IdentityModel;
using IdentityServer4.Models;
using IdentityServer4.Stores;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.Models;
using GrapeCity.Enterprise.Identity.Services;
using GrapeCity.Enterprise.Identity.Controllers.Account;
using IdentityServer4.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Global;
using GrapeCity.Enterprise.Identity.Services.License;
using Microsoft.AspNetCore.Authentication.Cookies;
using System.Net.Mail;
using GrapeCity.Enterprise.Identity.Exceptions;
using GrapeCity.Enterprise.Identity.SecurityProvider;
using GrapeCity.Enterprise.Identity.Utility;
using Util = GrapeCity.Enterprise.Identity.Utility.Util;
using System.Net.Http;
using System.IO;
using IdentityServer4.Events;
using GSS.Authentication.CAS;
using GrapeCity.Enterprise.Identity.Authentication.SSO;

namespace GrapeCity.Enterprise.Identity.Controllers
{
    /// <summary>
    /// This controller implements the login/logout workflow for local and external accounts.
    /// The interaction service provides a way for the UI to communicate with identityserver for validation and context retrieval
    /// </summary>
    [AllowAnonymous]
    public class AccountController : NoCacheControllerBase
    {
        private readonly ITokenModelService _tokenModelService;
        private readonly IIdentityServerInteractionService _interaction;
        /// <summary>
        /// Built here from constructor arguments rather than injected; it produces the login,
        /// tenant-picker, logout and logged-out view models that the actions render.
        /// </summary>
        private readonly AccountService _account;
        private readonly ISecurityProviderLoadService _splService;
        private readonly ISecurityProviderManagementService _spmService;
        private readonly ILoginLogManagementService _loginLogService;
        private readonly IExternalLoginProviderLoadService _elplService;
        private readonly IExternalUserManagementService _externalUserService;
        private readonly IExternalUserTokenManagementService _eutmService;
        private readonly IUserMappingManagementService _userMappingService;
        private readonly IUserManagementService _userService;
        private readonly IUserRoleManagementService _userRoleService;
        private readonly IUserPropertyManagementService _userPropsService;
        private readonly ISystemConfigManagementService _sysConfigService;
        private readonly IClaimMappingManagementService _claimMappingService;
        private readonly ITenantManagementService _tenantService;
        private readonly IResetPasswordManagementService _resetPasswordService;
        /// <summary>
        /// Short-lived storage keyed by generated ids and shared by several flows: login errors
        /// carried across redirects (ule), pending tenant-selection sessions (SCode) and, through
        /// ExternalTokensManager, external token entries. Every entry this class writes directly is
        /// given a 15-minute lifetime.
        /// </summary>
        private readonly ITmpDataStore _tmpDataStore;
        private readonly Services.License.ILicenseInfoService _licenseService;
        private readonly IEmailSender _emailSender;
        private readonly IConfiguration _config;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IStringLocalizer<AccountController> _localizer;
        private readonly ILogger<AccountController> _logger;
        /// <summary>
        /// Either empty or a single leading slash followed by the configured base with outer spaces
        /// and slashes removed. It is prepended to every redirect this controller builds by hand,
        /// so it must never end with a slash.
        /// </summary>
        private readonly string _pathBase;
        private readonly IIdentityCustomLanguageService _identityCustomLanguageService;

        /// <summary>
        /// Apart from storing the services, the constructor only normalises the PathBase setting.
        /// schemeProvider, httpContextAccessor and clientStore are used solely to build the
        /// AccountService.
        /// </summary>
        public AccountController(
            ITokenModelService tokenModelService,
            IIdentityServerInteractionService interaction,
            IAuthenticationSchemeProvider schemeProvider,
            IHttpContextAccessor httpContextAccessor,
            IClientStore clientStore,
            ILoginLogManagementService loginLogService,
            ISecurityProviderLoadService splService,
            ISecurityProviderManagementService spmService,
            IExternalLoginProviderLoadService elplService,
            IExternalUserManagementService externalUserService,
            IExternalUserTokenManagementService eutmService,
            IUserMappingManagementService userMappingService,
            IUserManagementService userService,
            IUserRoleManagementService userRoleService,
            IUserPropertyManagementService userPropsService,
            ISystemConfigManagementService sysConfigService,
            IClaimMappingManagementService claimMappingService,
            ITenantManagementService tenantService,
            IResetPasswordManagementService resetPasswordService,
            ITmpDataStore tmpDataStore,
            Services.License.ILicenseInfoService licenseService,
            IEmailSender emailSender,
            IConfiguration config, 
            IHttpClientFactory httpClientFactory,
            IStringLocalizer<AccountController> localizer,
            IIdentityCustomLanguageService identityCustomLanguageService,
            ILogger<AccountController> logger)
        {
            _tokenModelService = tokenModelService;
            _interaction = interaction;
            _account = new AccountService(interaction, httpContextAccessor, clientStore, elplService, sysConfigService, schemeProvider, config);
            _splService = splService;
            _spmService = spmService;
            _loginLogService = loginLogService;
            _elplService = elplService;
            _externalUserService = externalUserService;
            _eutmService = eutmService;
            _userMappingService = userMappingService;
            _userService = userService;
            _userRoleService = userRoleService;
            _userPropsService = userPropsService;
            _sysConfigService = sysConfigService;
            _claimMappingService = claimMappingService;
            _tenantService = tenantService;
            _resetPasswordService = resetPasswordService;
            _tmpDataStore = tmpDataStore;
            _licenseService = licenseService;
            _emailSender = emailSender;
            _config = config;
            _httpClientFactory = httpClientFactory;
            _localizer = localizer;
            _identityCustomLanguageService = identityCustomLanguageService;
            _logger = logger;

            var pathBase = config["PathBase"];
            if (string.IsNullOrWhiteSpace(pathBase))
            {
                _pathBase = string.Empty;
            }
            else
            {
                // Spaces and slashes are trimmed from both ends. For example " /reports/ " becomes
                // "reports" and then "/reports", while a value of "/" trims to empty and leaves
                // _pathBase empty.
                pathBase = pathBase.Trim(new char[] { ' ', '/' });
                if (string.IsNullOrEmpty(pathBase))
                {
                    _pathBase = string.Empty;
                }
                else
                {
                    _pathBase = "/" + pathBase;
                }
            }
        }

        /// <summary>
        /// Entry point into the login workflow
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> Login(string ule, string returnUrl, [FromServices] ILicenseInfoService licenseInfoService, [FromServices] ITrialInfoRegistrationService trialService, [FromQuery(Name = "lng")] string language = "")
        {
            // In the CN region, a missing or empty licence list sends the user to the licence
            // registration page before the login form is built. The return URL and language are
            // carried along in the query string.
            if (IdentityRegionHolder.IdentityRegion == IdentityRegion.CN)
            {
                var licenseInfo = licenseInfoService.GetDisplayedLicenseInfo();
                if (licenseInfo == null || licenseInfo.LicenseInfo == null || !licenseInfo.LicenseInfo.Any())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(_pathBase);
                    sb.Append($"/LicenseRegister?ReturnUrl={returnUrl}");
                    if (!string.IsNullOrEmpty(language))
                    {
                        sb.Append($"&lng={language}");
                    }
                    return this.Redirect(sb.ToString());
                }
            }
            else
            {
                // Outside CN, the presence of the trial-info file means trial registration may
                // still be pending. If nothing is registered yet, valid file data is registered
                // silently and the file is deleted. Invalid data sends the user to the trial form.
                // If registration already exists, the leftover file is simply removed.
                if (System.IO.File.Exists("/cyravex/Server/.trialinfo"))
                {
                    var registered = await trialService.RegisteredAsync();
                    if (!registered)
                    {
                        var trial = await TrialInfoModel.ReadFromFileAsync("/cyravex/Server/.trialinfo");
                        if (trial.IsValid())
                        {
                            await trialService.RegisterAsync(trial);
                            // A failed delete is ignored so the login page still loads. Because
                            // RegisteredAsync is consulted first, a file that survives only
                            // triggers the cleanup branch on later visits.
                            try { System.IO.File.Delete("/cyravex/Server/.trialinfo"); } catch { }
                        }
                        else
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append(_pathBase);
                            sb.Append($"/Account/TrialInfoRegister?ReturnUrl={returnUrl}");
                            if (!string.IsNullOrEmpty(language))
                            {
                                sb.Append($"&lng={language}");
                            }
                            return this.Redirect(sb.ToString());
                        }
                    }
                    else
                    {
                        try { System.IO.File.Delete("/cyravex/Server/.trialinfo"); } catch { }
                    }
                }
            }
           
            LoginViewModel vm;
            // A ule value is the key of a UserLoginError stored by an earlier failed step, such as
            // the tenant checks in LoginToTenantAsync or the SSO callback rejections. An unknown
            // or expired key falls back to the plain form built from returnUrl.
            if (!string.IsNullOrEmpty(ule))
            {
                UserLoginError err = await _tmpDataStore.GetAsync<UserLoginError>(ule);
                if (err != null)
                {
                    // The stored username and remember flag are replayed into the form. The
                    // password is deliberately left empty.
                    var input = new LoginInputModel
                    {
                        Username = err.UserName,
                        RememberLogin = err.RememberLogin,
                        ReturnUrl = returnUrl,
                        Password = null
                    };
                    // Each stored error becomes a ModelState entry under its original key, for
                    // example TenantVerifyError or AuthenticationFailed, so the view shows it
                    // exactly as if the failure had happened on this request.
                    if (!err.Errors.IsNullOrEmpty())
                    {
                        foreach (var item in err.Errors)
                        {
                            ModelState.AddModelError(item.Key, item.Value);
                        }
                    }
                    vm = await _account.BuildLoginViewModelAsync(input);
                    // The error entry is removed once it has been read, so a refresh shows a clean
                    // form. A failed delete is ignored because the entry expires 15 minutes after
                    // it was written anyway.
                    try
                    {
                        await _tmpDataStore.DeleteAsync(ule);
                    }
                    catch
                    {
                        // ignored
                    }
                }
                else
                {
                    vm = await _account.BuildLoginViewModelAsync(returnUrl);
                }
            }
            else
            {
                vm = await _account.BuildLoginViewModelAsync(returnUrl);
                // The external-only shortcut is taken only on a first visit without a ule value.
                // After an error, the form is shown so the message stays visible instead of
                // bouncing straight back to the provider.
                if (vm.IsExternalLoginOnly)
                {
                    // only one option for logging in
                    return await ExternalLogin(vm.ExternalLoginScheme, returnUrl);
                }
            }

            // Custom view settings and language resources are loaded on every path that renders a
            // login-family view, which is why nearly every action calls this pair just before
            // View.
            await SetCustomViewBagAsync();
            await SetCustomLanguageViewBagAsync(language, "login");
            return View(vm);
        }

        /// <summary>
        /// Copies the admin-defined login tip, CSS and HTML into ViewBag, using empty strings when
        /// no custom view is stored or a part is null, so views never receive null for them.
        /// </summary>
        private async Task SetCustomViewBagAsync()
        {
            SystemConfigCustomView viewCustomSettings = await _sysConfigService.GetCustomViewAsync();

            ViewBag.LoginTip = viewCustomSettings == null ? string.Empty : viewCustomSettings.LoginPageTip;
            ViewBag.Css = viewCustomSettings == null || viewCustomSettings.Css == null ? string.Empty : viewCustomSettings.Css;
            ViewBag.Html = viewCustomSettings == null || viewCustomSettings.Html == null ? string.Empty : viewCustomSettings.Html;
            // PreviewMode is true whenever a previewmode query key is present, whatever its value.
            ViewBag.PreviewMode = this.Request.Query.Any(q => q.Key == "previewmode");

            // The built-in stylesheet is rendered by default only when no custom CSS exists. A
            // renderbuiltincss query value overrides this: exactly "true" turns it on, and any
            // other value, including "True" or an empty value, turns it off.
            ViewBag.RenderBuiltInCss = string.IsNullOrEmpty(ViewBag.Css);
            ViewBag.Version = this.GetType().Assembly.GetName().Version.ToString();

            if (this.Request.Query.Any(q => q.Key == "renderbuiltincss"))
            {
                ViewBag.RenderBuiltInCss = this.Request.Query.FirstOrDefault(q => q.Key == "renderbuiltincss").Value == "true";
            }
        }

        /// <summary>
        /// Loads translated resources only when lng is set and matches a supported language code
        /// exactly, case included. The nameSpace argument selects the resource set: login,
        /// login-to-tenant or trial-info-register. When either check fails,
        /// ViewBag.CustomLanguageResource is left unset.
        /// </summary>
        private async Task SetCustomLanguageViewBagAsync(string lng, string nameSpace)
        {
            if (string.IsNullOrEmpty(lng))
            {
                return;
            }

            List<CustomLanguage> customLanguageArray = _identityCustomLanguageService.GetSupportedLanguages();
            CustomLanguage targetLanguage = customLanguageArray.FirstOrDefault(l => string.Equals(l.LanguageCode, lng));
            if (targetLanguage == null)
            {
                return;
            }

            List<string> customLanguageResourceList = await _identityCustomLanguageService.GetLanguageResourcesAsync(targetLanguage.LanguageCode, nameSpace);
            ViewBag.CustomLanguageResource = customLanguageResourceList;
        }

        /// <summary>
        /// Checks only accounts of the local provider. It returns the user id when the account
        /// exists, is enabled and the password matches the stored hash, and otherwise returns null,
        /// which the Login POST treats as "try the next provider".
        /// </summary>
        private async Task<string> LoginInternalUserAsync(string username, string password)
        {
            UserModel user = await _userService.FindByNameAsync(username, "local");
            if (user != null && user.Enabled && PasswordHasher.VerifyPassword(password, user.PasswordHash))
            {
                return user.Id;
            }
            return null;
        }

        /// <summary>
        /// Asks the named security provider to issue a token for the credentials and accepts it
        /// only if it is non-blank and the provider then validates it. The token itself, not a user
        /// id, is returned and later serves as the identification for tenant, default-tenant and
        /// admin lookups.
        /// </summary>
        private async Task<string> LoginExternalUserAsync(string username, string password, string providerName)
        {
            ISecurityProvider provider;
            try
            {
                provider = await _splService.GetProviderAsync(providerName, null);
            }
            catch (Exception e)
            {
                // A provider that cannot be loaded counts as a rejection. It is logged at debug
                // level only, so one broken provider does not stop later providers from being
                // tried.
                _logger?.LogDebug(e, $"Get security provider '{providerName}' failed, {e.Message}");
                return null;
            }
            if (provider != null)
            {
                try
                {
                    // Generate token
                    var token = await provider.GenerateTokenAsync(username, password, null);
                    // Validate authentication
                    if (!string.IsNullOrWhiteSpace(token) && await provider.ValidateTokenAsync(token))
                    {
                        return token;
                    }
                }
                catch (Exception e)
                {
                    _logger?.LogDebug(e, $"Log in user '{username}' using security provider '{providerName}' failed, {e.Message}");
                }
            }
            return null;
        }

        /// <summary>
        /// Dispatches on the provider name, comparing "local" without regard to case. The result is
        /// a local user id or an external token, and GetUserTenantsAsync and IsSystemAdminAsync
        /// branch on the same name to interpret it.
        /// </summary>
        private async Task<string> TryLoginAsync(string username, string password, string provider)
        {
            return "local".IgnoreCaseEquals(provider) 
                ? await LoginInternalUserAsync(username, password) 
                : await LoginExternalUserAsync(username, password, provider);
        }

        /// <summary>
        /// Throws for a missing or disabled user. The Login POST catches this around its tenant
        /// handling and counts the attempt as a failed login.
        /// </summary>
        private async Task<IEnumerable<TenantBizModel>> GetInternalUserTenantsAsync(string userId)
        {
            var user = await _userService.FindAsync(userId);
            if (user == null || !user.Enabled)
            {
                throw new Exception($"User with id '{userId}' does not exist.");
            }

            var tins = await _tenantService.GetUserTenantsInfoAsync(userId, true);
            return tins;
        }

        /// <summary>
        /// For security providers, the tenant list comes from the organisation paths the provider
        /// reports for the token. Those paths are normalised by Util.ReviseTenantPaths and matched
        /// against stored tenants by path.
        /// </summary>
        private async Task<IEnumerable<TenantBizModel>> GetExternalUserTenantsAsync(string providerName, string token)
        {
            var provider = await _splService.GetProviderAsync(providerName, null);
            if (provider == null)
            {
                throw new Exception($"Security provider '{providerName}' does not exist.");
            }
            var paths = await provider.GetUserOrganizationsAsync(token);
            var revisedPaths = Util.ReviseTenantPaths(paths);
            var tins = await _tenantService.FindBizModelsByPathsAsync(revisedPaths, true);
            return tins;
        }

        /// <summary>
        /// Gets the tenants the user belongs to.
        /// </summary>        
        private async Task<IEnumerable<TenantBizModel>> GetUserTenantsAsync(string provider, string identification)
        {
            return "local".IgnoreCaseEquals(provider)
                ? await GetInternalUserTenantsAsync(identification)
                : await GetExternalUserTenantsAsync(provider, identification);
        }

        /// <summary>
        /// Turns a security-provider token back into the external user id, validating the token
        /// again first. A missing provider, a rejected token or an empty ExternalUserId all throw.
        /// </summary>
        private async Task<string> GetExternalUserIdAsync(string providerName, string token)
        {
            var provider = await _splService.GetProviderAsync(providerName, null);
            if (provider == null)
            {
                throw new Exception($"Security provider '{providerName}' does not exist.");
            }
            var valid = await provider.ValidateTokenAsync(token);
            if (!valid)
            {
                throw new Exception($"Invalid token detected for security provider '{providerName}'.");
            }
            var userDescriptor = await provider.GetUserDescriptorAsync(token);
            if (string.IsNullOrEmpty(userDescriptor?.ExternalUserId))
            {
                throw new Exception($"Invalid user detected for security provider '{providerName}'.");
            }
            return userDescriptor.ExternalUserId;
        }

        /// <summary>
        /// Only SecurityProvider identifications are tokens that must be resolved to a user id; for
        /// every other provider type the identification already is the user id. A null result means
        /// no default tenant. The callers treat a tenant with an empty Id as the global tenant.
        /// </summary>
        private async Task<TenantModel> GetUserDefaultTenantAsync(UserProviderTypes providerType, string providerName, string identification)
        {
            string uid = providerType == UserProviderTypes.SecurityProvider ? await GetExternalUserIdAsync(providerName, identification) : identification;
            var tenant = await _userService.GetDefaultTenantAsync(uid, providerName);
            return tenant;
        }

        /// <summary>
        /// A security-provider user counts as system admin when any reported role equals the
        /// built-in admin role name, ignoring case. A null role list, or null entries in it, never
        /// grant admin.
        /// </summary>
        private async Task<bool> IsExternalSystemAdminAsync(string providerName, string token)
        {
            var provider = await _splService.GetProviderAsync(providerName, null);
            if (provider == null)
            {
                throw new Exception($"Security provider '{providerName}' does not exist.");
            }
            var roles = await provider.GetUserRolesAsync(token);
            if (roles == null)
            {
                return false;
            }
            else
            {
                return roles.Any(r => r != null && r.IgnoreCaseEquals(RoleStorageConsts.RoleAdmin.Name));
            }
        }

        /// <summary>
        /// Local users are checked through the user service by id; all other providers go through
        /// the provider's role list using the token.
        /// </summary>
        private async Task<bool> IsSystemAdminAsync(string provider, string identification)
        {
            return "local".IgnoreCaseEquals(provider)
                ? await _userService.IsSystemAdminAsync(identification)
                : await IsExternalSystemAdminAsync(provider, identification);
        }

        /// <summary>
        /// Handle postback from username/password login
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Login(LoginInputModel model, [FromQuery(Name = "lng")] string language = "")
        {
            // model0 refers to the same object as model, so the decoded password assigned below is
            // also what the failure path passes to BuildLoginViewModelAsync.
            var model0 = model;
            if (string.IsNullOrEmpty(model.Username))
            {
                ModelState.AddModelError("AuthenticationFailed", "UsernameRequired");
            }
            else if (string.IsNullOrEmpty(model.Password))
            {
                ModelState.AddModelError("AuthenticationFailed", "PasswordRequired");
            }
            else
            {
                // The posted password arrives wrapped: the characters at positions 0 and 2 are
                // dropped before Base64 decoding. For example, "xAyBCD" becomes "AyBCD" after
                // Substring(1) and "ABCD" after Remove(1,1). A value shorter than three characters
                // makes Remove throw.
                model.Password = Util.Base64Decode(model.Password.Substring(1).Remove(1,1));
                // Lockout is checked by username before any provider is tried, so a locked account
                // gets the limit message even with a correct password. ErrorCountLimit and
                // TimeLimit are passed as extra model errors for the view to show.
                var locked = await _loginLogService.IsAccountLockedAsync(model.Username);
                if (locked)
                {
                    ModelState.AddModelError("AuthenticationFailed", "PasswordCountLimit");
                    ModelState.AddModelError("CountLimit", _loginLogService.ErrorCountLimit.ToString());
                    ModelState.AddModelError("TimeLimit", _loginLogService.TimeLimit.ToString());
                }
                else
                {
                    string sid = null;
                    var enabledProviders = await _spmService.FindEnabledAsync();
                    // Enabled providers are tried in ascending Ordinal order, and the first that
                    // accepts the credentials wins. A rejection simply moves on to the next
                    // provider.
                    enabledProviders = enabledProviders.OrderBy(sp => sp.Ordinal);
                    foreach (var provider in enabledProviders)
                    {
                        var identification = await TryLoginAsync(model.Username, model.Password, provider.ProviderName);
                        if (!string.IsNullOrEmpty(identification))
                        {
                            var providerType = provider.ProviderName.IgnoreCaseEquals("local") ? UserProviderTypes.Local : UserProviderTypes.SecurityProvider;
                            try
                            {
                                // Success is recorded as soon as a provider accepts the
                                // credentials, before tenant resolution. From here on, any
                                // exception is logged and breaks out of the loop, so later
                                // providers are not tried and the attempt is then also recorded as
                                // a failure below.
                                await _loginLogService.LogSuccessAsync(model.Username);

                                var tenants = (await GetUserTenantsAsync(provider.ProviderName, identification)).ToList();
                                // A user with no tenants is signed in with a null tenant id.
                                if (tenants.Count == 0)
                                {
                                    return await LoginToTenantAsync(providerType, provider.ProviderName, model.Username, model.Password, identification, null, model.RememberLogin, model.ReturnUrl, sid);
                                }
                                else
                                {
                                    var defaultTenant = await GetUserDefaultTenantAsync(providerType, provider.ProviderName, identification);
                                    if (defaultTenant == null)
                                    {
                                        // Without a default tenant, the global tenant is offered
                                        // first when the user is a system admin or the
                                        // ShowGlobalTenant preference is on. For example, one
                                        // assigned tenant plus an admin user gives two choices and
                                        // the picker, while a non-admin with the preference off
                                        // and one tenant is signed straight into it.
                                        bool isadmin = await IsSystemAdminAsync(provider.ProviderName, identification);
                                        bool showRoot = isadmin || (await _sysConfigService.GetPreferencesAsync()).ShowGlobalTenant;
                                        if (showRoot)
                                        {
                                            tenants.Insert(0, Consts.GlobalTenant.ToBizModel());
                                        }
                                        if (1 == tenants.Count)
                                        {
                                            return await LoginToTenantAsync(providerType, provider.ProviderName, model.Username, model.Password, identification, tenants.First().Id, model.RememberLogin, model.ReturnUrl, sid);
                                        }
                                        else
                                        {
                                            // The picker state, including username, password and
                                            // identification, is parked for 15 minutes under the
                                            // session id. The LoginToTenant view posts that id
                                            // back as SCode.
                                            var loginSession = new UserLoginSessionInfo(providerType, provider.ProviderName, model.Username, model.Password, identification, sid);
                                            await _tmpDataStore.AddOrUpdateAsync(loginSession.Id, loginSession, TimeSpan.FromMinutes(15));
                                            await SetCustomViewBagAsync();
                                            await SetCustomLanguageViewBagAsync(language, "login-to-tenant");
                                            var vm = await _account.BuildLoginToTenantViewModelAsync(model, loginSession, tenants);
                                            return View(nameof(LoginToTenant), vm);
                                        }
                                    }
                                    else
                                    {
                                        // showROOT ends up true only when the default tenant is
                                        // the global one (empty Id), the ShowGlobalTenant
                                        // preference is off and the user is not a system admin.
                                        // Each check runs only if the previous one left the flag
                                        // true. In that case the default cannot be used, and the
                                        // user falls back to their assigned tenants without the
                                        // global tenant being added.
                                        bool showROOT = string.IsNullOrEmpty(defaultTenant.Id);
                                        if (showROOT)
                                        {
                                            var preferences = await _sysConfigService.GetPreferencesAsync();
                                            showROOT = !preferences.ShowGlobalTenant;
                                        }
                                        if (showROOT)
                                        {
                                            bool isadmin = await IsSystemAdminAsync(provider.ProviderName, identification);
                                            showROOT = !isadmin;
                                        }
                                        if (showROOT)
                                        {
                                            if (1 == tenants.Count)
                                            {
                                                return await LoginToTenantAsync(providerType, provider.ProviderName, model.Username, model.Password, identification, tenants.First().Id, model.RememberLogin, model.ReturnUrl, sid);
                                            }
                                            else
                                            {
                                                var loginSession = new UserLoginSessionInfo(providerType, provider.ProviderName, model.Username, model.Password, identification, sid);
                                                await _tmpDataStore.AddOrUpdateAsync(loginSession.Id, loginSession, TimeSpan.FromMinutes(15));
                                                await SetCustomViewBagAsync();
                                                await SetCustomLanguageViewBagAsync(language, "login-to-tenant");
                                                var vm = await _account.BuildLoginToTenantViewModelAsync(model, loginSession, tenants);
                                                return View(nameof(LoginToTenant), vm);
                                            }
                                        }
                                        else
                                        {
                                            // Otherwise the default tenant is used directly, with
                                            // an empty Id, meaning the global tenant, passed on as
                                            // a null tenant id.
                                            return await LoginToTenantAsync(providerType, provider.ProviderName, model.Username, model.Password, identification, string.IsNullOrEmpty(defaultTenant.Id) ? null : defaultTenant.Id, model.RememberLogin, model.ReturnUrl, sid);
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                _logger?.LogError(e, e.Message);
                                break;
                            }
                        }
                    }

                    // Reached when no provider accepted the credentials, or when tenant handling
                    // threw and broke out of the loop.
                    await _loginLogService.LogFailAsync(model.Username);
                    ModelState.AddModelError("AuthenticationFailed", "InvalidUsernameOrPassword");
                }
            }

            // something went wrong, show form with error
            await SetCustomViewBagAsync();
            await SetCustomLanguageViewBagAsync(language, "login");
            // The form is rebuilt from the posted model so the username and remember flag survive
            // the round trip.
            var vm0 = await _account.BuildLoginViewModelAsync(model0);
            return View(vm0);
        }

        /// <summary>
        /// Completes a picker round trip by replaying the parked session's provider, credentials,
        /// token and sid with the tenant, remember flag and return URL chosen on the form. An empty
        /// TenantId means signing in without a tenant.
        /// </summary>
        private async Task<IActionResult> LoginToTenantAsync(UserLoginSessionInfo loginSession, LoginToTenantInputModel lttModel)
        {
            var rst = await LoginToTenantAsync(loginSession.ProviderType, loginSession.ProviderName, loginSession.UserName, loginSession.Password, loginSession.Token, string.IsNullOrEmpty(lttModel.TenantId) ? null : lttModel.TenantId, lttModel.RememberLogin, lttModel.ReturnUrl, loginSession.Sid);
            return rst;
        }

        /// <summary>
        /// Signs the user in through AccountHelper for the given tenant, or for none when tenantId
        /// is null. On success it redirects to returnUrl only when that is allowed; any other
        /// returnUrl, and any unexpected failure, ends at the path base root.
        /// </summary>
        private async Task<IActionResult> LoginToTenantAsync(UserProviderTypes providerType, string providerName, string username, string password, string token, string tenantId, bool rememberLogin, string returnUrl, string sid)
        {
            try
            {
                // A new AccountHelper is built for each sign-in from the controller's services. It
                // receives the provider type, so the token field means a local id, provider token
                // or stored-token code depending on the caller.
                var helper = new AccountHelper(_userService, _tenantService, _externalUserService, _eutmService, _splService, _elplService ,_licenseService, _config, _httpClientFactory, _sysConfigService, _logger);
                await helper.SignInAsync(HttpContext, new UserSignInContext
                {
                    Context = new TokenGenerationContext
                    {
                        ProviderType = providerType,
                        ProviderName = providerName,
                        UserName = username,
                        Password = password,
                        ExtToken = token,
                        TenantId = tenantId
                    },
                    RememberLogin = rememberLogin,
                    SessionId = sid
                });
                // returnUrl is accepted when it is a local URL, a return URL that IdentityServer
                // accepts, or an absolute URL whose authority equals the request host (compared
                // ignoring case). The port is part of both sides, so the same host on another port
                // does not match.
                if (!string.IsNullOrEmpty(returnUrl) && (Url.IsLocalUrl(returnUrl) || _interaction.IsValidReturnUrl(returnUrl)
                    || (Uri.TryCreate(returnUrl, UriKind.Absolute, out var returnUri) && string.Equals(returnUri.Authority, Request.Host.Value, StringComparison.OrdinalIgnoreCase))))
                {
                    return this.Redirect(returnUrl);
                }
            }
            catch (TenantDoesNotExistException ex)
            {
                // Tenant errors become a stored UserLoginError followed by a redirect to Login
                // with its key, so the login form can explain the failure. The Login GET deletes
                // the entry after reading it.
                _logger?.LogInformation(ex, $"Tenant with id '{tenantId}' does not exist.");
                var err = new UserLoginError(username, new Dictionary<string, string>
                {
                    { "TenantVerifyError", "TenantDoesNotExist" }
                }, rememberLogin);
                await _tmpDataStore.AddOrUpdateAsync(err.Id, err, TimeSpan.FromMinutes(15));
                return RedirectToAction(nameof(Login), new { ule = err.Id, returnUrl });
            }
            catch (UserDoesNotBelongToTenantException ex)
            {
                _logger?.LogInformation(ex, $"User '{username}' does not belong to tenant '{tenantId}'.");
                var err = new UserLoginError(username, new Dictionary<string, string>
                {
                    { "TenantVerifyError", "UserDoesNotBelongToTenant" }
                }, rememberLogin);
                await _tmpDataStore.AddOrUpdateAsync(err.Id, err, TimeSpan.FromMinutes(15));
                return RedirectToAction(nameof(Login), new { ule = err.Id, returnUrl });
            }
            catch (Exception ex)
            {
                // Other failures are only logged and fall through to the root redirect, so the
                // user sees no message.
                _logger?.LogError(ex, $"Login to tenant '{tenantId}' failed.");
            }
            return this.Redirect(string.IsNullOrEmpty(_pathBase) ? "~/" : _pathBase);
        }

        [HttpGet]
        public async Task<IActionResult> LoginToTenant(LoginToTenantViewModel vm, [FromQuery(Name = "lng")] string language = "")
        {
            await SetCustomViewBagAsync();
            // A picker page requested directly is rendered only when SCode, Provider and UserName
            // are all present. Otherwise the Login view is shown with no model.
            if (string.IsNullOrWhiteSpace(vm.SCode) || string.IsNullOrWhiteSpace(vm.Provider) || string.IsNullOrWhiteSpace(vm.UserName))
            {
                await SetCustomLanguageViewBagAsync(language, "login");
                return View(nameof(Login));
            }
            await SetCustomLanguageViewBagAsync(language, "login-to-tenant");
            return View(vm);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> LoginToTenant(LoginToTenantInputModel model, [FromQuery(Name = "lng")] string language = "")
        {
            // The SCode must still name a parked session. After 15 minutes, or once the session
            // has been used, the entry is gone and the plain login view is shown instead.
            var sessionInfo = await _tmpDataStore.GetAsync<UserLoginSessionInfo>(model.SCode);
            if (sessionInfo == null)
            {
                await SetCustomViewBagAsync();
                await SetCustomLanguageViewBagAsync(language, "login");
                return View(nameof(Login));
            }
            var rst = await LoginToTenantAsync(sessionInfo, model);
            try
            {
                // The session is deleted after the sign-in attempt whatever its outcome, so each
                // picker session serves one submission. A failed delete is ignored because the
                // entry expires anyway.
                await _tmpDataStore.DeleteAsync(sessionInfo.Id);
            }
            catch
            {
                // ignored
            }
            return rst;
        }

        /// <summary>
        /// Show logout page
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> Logout(string logoutId)
        {
            // build a model so the logout page knows what to display
            var vm = await _account.BuildLogoutViewModelAsync(logoutId);

            if (!vm.ShowLogoutPrompt)
            {
                // if the request for logout was properly authenticated from IdentityServer, then
                // we don't need to show the prompt and can just log the user out directly.
                return await Logout(vm);
            }

            return View(vm);
        }

        /// <summary>
        /// Handle logout page postback
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Logout(LogoutInputModel model)
        {
            // build a model so the logged out page knows what to display
            var vm = await _account.BuildLoggedOutViewModelAsync(model.LogoutId);

            // Only when the logged-out model asks for an external sign-out is the external scheme
            // signed out, with its redirect pointing back at the Logout action for the same
            // logoutId.
            if (vm.TriggerExternalSignout)
            {
                string url = Url.Action("Logout", new { logoutId = vm.LogoutId });
                try
                {
                    // hack: try/catch to handle social providers that throw
                    await HttpContext.SignOutAsync(vm.ExternalAuthenticationScheme, new AuthenticationProperties { RedirectUri = url });
                }
                catch (NotSupportedException) // this is for the external providers that don't have signout
                {
                }
                catch (InvalidOperationException) // this is for Windows/Negotiate
                {
                }
            }

            // The local sign-out uses the default sign-out scheme and always ends on the login
            // page. ReturnUrl is set to the path base, which is empty when none is configured.
            return this.SignOut(new AuthenticationProperties() { RedirectUri = _pathBase + "/account/login?ReturnUrl=" + _pathBase });
        }

        /// <summary>
        /// initiate roundtrip to external authentication provider
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> ExternalLogin(string provider, string returnUrl)
        {
            // returnUrl is replaced by the callback URL, which carries the original return URL as
            // its own query value. Both the Windows shortcut and the normal challenge come back
            // there.
            returnUrl = Url.Action("ExternalLoginCallback", new { returnUrl });

            if (AccountOptions.WindowsAuthenticationSchemes.Contains(provider))
            {
                // windows authentication needs special handling
                // since they don't support the redirect uri, 
                // so this URL is re-triggered when we call challenge
                if (HttpContext.User is WindowsPrincipal)
                {
                    // The "scheme" item is what ExternalLoginCallback reads to learn the provider.
                    // For Windows it is the configured Windows provider name, not the challenged
                    // scheme.
                    var props = new AuthenticationProperties();
                    props.Items.Add("scheme", AccountOptions.WindowsAuthenticationProviderName);

                    // The Windows account name fills both NameIdentifier and Name, so the callback
                    // finds a user id claim and a display name.
                    var id = new ClaimsIdentity(provider);
                    id.AddClaim(new Claim(ClaimTypes.NameIdentifier, HttpContext.User.Identity.Name));
                    id.AddClaim(new Claim(ClaimTypes.Name, HttpContext.User.Identity.Name));

                    await HttpContext.SignInAsync(IdentityServer4.IdentityServerConstants.ExternalCookieAuthenticationScheme, new ClaimsPrincipal(id), props);
                    return Redirect(returnUrl);
                }
                else
                {
                    // Challenging the Windows schemes makes the browser repeat this request with
                    // Windows credentials. On that repeat the user is a WindowsPrincipal and the
                    // branch above runs.
                    return Challenge(AccountOptions.WindowsAuthenticationSchemes);
                }
            }

            var redirectUrl = returnUrl;
            // Other providers get a normal challenge that returns to the callback, with the
            // provider stored as the "scheme" item.
            var props2 = new AuthenticationProperties
            {
                RedirectUri = redirectUrl,
                Items =
                {
                    { "scheme", provider },
                },
            };
            return Challenge(props2, provider);
        }

        /// <summary>
        /// Post processing of external authentication
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> ExternalLoginCallback(string returnUrl, [FromQuery(Name = "lng")] string language = "")
        {
            // Reads the temporary external cookie written by the provider handler or by the
            // Windows branch. Without a principal the request fails with an exception rather than
            // a redirect.
            var info = await HttpContext.AuthenticateAsync(IdentityServer4.IdentityServerConstants.ExternalCookieAuthenticationScheme);
            var tempUser = info?.Principal;
            if (tempUser == null)
            {
                _logger.LogError("External user authentication failed, no user principal fetched.");
                throw new Exception("ExternalAuthenticationError");
            }
            // read external identity from the temporary cookie
            var externalClaims = info.Properties.Items.Select(p => new Claim(p.Key, p.Value ?? string.Empty)).ToList();

            // try to determine the unique id of the external user (issued by the provider)
            // the most common claim type for that are the sub claim and the NameIdentifier
            // depending on the external provider, some other claim type might be used
            var claims = tempUser.Claims.ToList();
            claims.AddRange(externalClaims);
            // The first NameIdentifier or sub claim, taking principal claims before property
            // items, is the external user id. It is removed from the list so it is not passed on
            // with the remaining claims.
            var userIdClaim = claims.FirstOrDefault(x =>
                x.Type.Equals(ClaimTypes.NameIdentifier) || 
                x.Type.Equals(JwtClaimTypes.Subject));
            if (userIdClaim == null)
            {
                _logger?.LogInformation("External user authentication failed, no user id claim fetched.");
                return this.Redirect(string.IsNullOrEmpty(_pathBase) ? "~/" : _pathBase);
            }
            else
            {
                claims.Remove(userIdClaim);
            }

            // retrieve the authentication type.
            var provider = info.Properties.Items["scheme"];
            // Stored ids combine the external id and the provider through
            // ExternalLoginProviderHelper. A second lookup with the older id format lets accounts
            // stored under it still match.
            var userId = ExternalLoginProviderHelper.BuildExternalUserId(userIdClaim.Value, provider);            
            var user = await _userService.FindAsync(userId);
            if (user == null)
            {
                // for the compatible purpose v2.0.3 old version
                userId = ExternalLoginProviderHelper.BuildExternalUserIdOld(userIdClaim.Value, provider);
                user = await _userService.FindAsync(userId);
            }
            // An unknown user is provisioned from the claims. The display name is the principal's
            // name, or else the first Name claim. Any failure while adding the user sends them to
            // the root.
            if (user == null)
            {
                try
                {
                    // auto-provision the new external user
                    var name = !string.IsNullOrEmpty(tempUser.Identity.Name) ? tempUser.Identity.Name :
                        claims.FirstOrDefault(c => c.Type.Equals(ClaimTypes.Name) || c.Type.Equals(JwtClaimTypes.Name))?.Value;
                    user = await AddExternalUserAsync(userId, name, provider, claims);
                }
                catch
                {
                    return this.Redirect(string.IsNullOrEmpty(_pathBase) ? "~/" : _pathBase);
                }
            }
            else
            {
                // A known but disabled account is refused with a plain redirect to the root. The
                // reason is only logged.
                if (!user.Enabled)
                {
                    _logger?.LogInformation($"The external user '{user.Username}' is disabled.");
                    return this.Redirect(string.IsNullOrEmpty(_pathBase) ? "~/" : _pathBase);
                }
            }

            try
            {
                // issue authentication cookie for user
                string sid = null;
                var providerType = UserProviderTypes.FederationGateway;
                // A random secret is registered with ExternalTokensManager, and the returned code,
                // not the secret, is passed to sign-in as the FederationGateway token.
                var random = SecretGenerator.RandomSecret(32);
                var etManager = new ExternalTokensManager(_tmpDataStore);
                var sCode = await etManager.AddAsync(provider, user.Id, user.Username, random);                
                // Tenants are looked up as for a local user, since the account lives in the local
                // store. Selection then follows the same default-tenant rules as the password
                // login, with remember-login always on and no password.
                var tenants = (await GetUserTenantsAsync("local", user.Id)).ToList();
                if (tenants.Count == 0)
                {
                    return await LoginToTenantAsync(UserProviderTypes.FederationGateway, provider, user.Username, null, sCode, null, true, returnUrl, sid);
                }
                else
                {
                    // FederationGateway is not SecurityProvider, so the user id is used as is for
                    // the default-tenant lookup.
                    var defaultTenant = await GetUserDefaultTenantAsync(providerType, provider, user.Id);
                    if (defaultTenant == null)
                    {
                        bool isadmin = await IsSystemAdminAsync("local", user.Id);
                        bool showRoot = isadmin || (await _sysConfigService.GetPreferencesAsync()).ShowGlobalTenant;
                        if (showRoot)
                        {
                            tenants.Insert(0, Consts.GlobalTenant.ToBizModel());
                        }
                        if (1 == tenants.Count)
                        {
                            return await LoginToTenantAsync(UserProviderTypes.FederationGateway, provider, user.Username, null, sCode, tenants.First().Id, true, returnUrl, sid);
                        }
                        else
                        {
                            var loginSession = new UserLoginSessionInfo(providerType, provider, user.Username, null, sCode, sid);
                            await _tmpDataStore.AddOrUpdateAsync(loginSession.Id, loginSession, TimeSpan.FromMinutes(15));
                            await SetCustomViewBagAsync();
                            var vm = await _account.BuildLoginToTenantViewModelAsync(new LoginInputModel { ProviderId = provider, ReturnUrl = returnUrl, RememberLogin = true, Username = user.Username, Password = null }, loginSession, tenants);
                            await SetCustomLanguageViewBagAsync(language, "login-to-tenant");
                            return View(nameof(LoginToTenant), vm);
                        }
                    }
                    else
                    {
                        bool showROOT = string.IsNullOrEmpty(defaultTenant.Id);
                        if (showROOT)
                        {
                            var preferences = await _sysConfigService.GetPreferencesAsync();
                            showROOT = !preferences.ShowGlobalTenant;
                        }
                        if (showROOT)
                        {
                            bool isadmin = await IsSystemAdminAsync("local", user.Id);
                            showROOT = !isadmin;
                        }
                        if (showROOT)
                        {
                            if (1 == tenants.Count)
                            {
                                return await LoginToTenantAsync(providerType, provider, user.Username, null, sCode, tenants.First().Id, true, returnUrl, sid);
                            }
                            else
                            {
                                var loginSession = new UserLoginSessionInfo(providerType, provider, user.Username, null, sCode, sid);
                                await _tmpDataStore.AddOrUpdateAsync(loginSession.Id, loginSession, TimeSpan.FromMinutes(15));
                                await SetCustomViewBagAsync();
                                var vm = await _account.BuildLoginToTenantViewModelAsync(new LoginInputModel { ProviderId = provider, ReturnUrl = returnUrl, RememberLogin = true, Username = user.Username, Password = null }, loginSession, tenants);
                                await SetCustomLanguageViewBagAsync(language, "login-to-tenant");
                                return View(nameof(LoginToTenant), vm);
                            }
                        }
                        else
                        {
                            return await LoginToTenantAsync(providerType, provider, user.Username, null, sCode, string.IsNullOrEmpty(defaultTenant.Id) ? null : defaultTenant.Id, true, returnUrl, sid);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger?.LogError(e, e.Message);
                return this.Redirect(string.IsNullOrEmpty(_pathBase) ? "~/" : _pathBase);
            }
            finally
            {
                // delete temporary cookie used during external authentication
                await HttpContext.SignOutAsync(IdentityServer4.IdentityServerConstants.ExternalCookieAuthenticationScheme);
            }
        }

        /// <summary>
        /// Creates a passwordless user with the given id and provider. It copies the given and
        /// family name, email, phone, "avatar" and "full_name" claims when present, taking the
        /// first match of each and null otherwise. It then reads the user back so callers get the
        /// stored model; an AddAsync failure propagates to callers, which redirect.
        /// </summary>
        private async Task<UserModel> AddExternalUserAsync(string userid, string username, string provider, List<Claim> claims)
        {
            // create a list of claims that we want to transfer into our store
            var firstName = claims.FirstOrDefault(c => c.Type.Equals(JwtClaimTypes.GivenName))?.Value;
            var lastName = claims.FirstOrDefault(c => c.Type.Equals(JwtClaimTypes.FamilyName))?.Value;
            var email = claims.FirstOrDefault(c => c.Type.Equals(JwtClaimTypes.Email))?.Value;
            var mobile = claims.FirstOrDefault(c => c.Type.Equals(JwtClaimTypes.PhoneNumber))?.Value;
            var avatar = claims.FirstOrDefault(c => c.Type.Equals("avatar"))?.Value;
            var fullname = claims.FirstOrDefault(c => c.Type.Equals("full_name"))?.Value;
            // add user
            await _userService.AddAsync(new UserModel
            {
                ProviderId = provider,
                Id = userid,
                Username = username,
                FirstName = firstName,
                LastName = lastName,
                FullName = fullname,
                Email = email,
                Mobile = mobile,
                Avatar = avatar,
                PasswordHash = null
            });
            var user = await _userService.FindAsync(userid);
            return user;
        }

        /// <summary>
        /// Returns JSON with HTTP 200 for every checked outcome: success false with an error text,
        /// or success true with data set to a code from ExternalTokensManager. The provider must
        /// exist, must recognise the user id together with the access token, and the user must
        /// already exist locally under the combined id; nobody is provisioned here.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ExternalUserCredential(ExternalUserCredentialModel model)
        {
            if (model == null || string.IsNullOrEmpty(model.Provider) || string.IsNullOrEmpty(model.UserId) || string.IsNullOrEmpty(model.AccessToken))
            {
                string error = "Invalid external user credential detected.";
                _logger?.LogError(error);
                return this.Ok(new { success = false, error });
            }
            else
            {
                // compare to test login and token
                var externalLoginProvider = await _elplService.GetProviderAsync(model.Provider);
                if (externalLoginProvider == null)
                {
                    string error = $"External login provider with name '{model.Provider}' does not exist.";
                    _logger?.LogError(error);
                    return this.Ok(new { success = false, error });
                }
                else
                {
                    var userProfile = await externalLoginProvider.GetUserAsync(model.UserId, model.AccessToken);
                    if (userProfile == null)
                    {
                        string error = $"External user with id '{model.UserId}' does not exist.";
                        _logger?.LogError(error);
                        return this.Ok(new { success = false, error });
                    }
                    else
                    {
                        string userId = ExternalLoginProviderHelper.BuildExternalUserId(model.UserId, model.Provider);
                        var user = await _userService.FindAsync(userId);
                        if (user == null)
                        {
                            string error = $"External user with name '{userProfile.ExternalUserName}' is not synchronized.";
                            _logger?.LogError(error);
                            return this.Ok(new { success = false, error });
                        }
                        else
                        {
                            // persist external user token
                            var etManager = new ExternalTokensManager(_tmpDataStore);
                            // The access token is stored and the returned code is handed to the
                            // caller. ExternalUserSSOCallback looks up such codes after
                            // Base64-decoding its code parameter.
                            string token = await etManager.AddAsync(model.Provider, user.Id, user.Username, model.AccessToken);
                            return this.Ok(new { success = true, data = token });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Signs in a user arriving from an external login provider with a code. Each rejection
        /// (unknown provider, user not confirmed by the provider, user not stored locally, disabled
        /// user) stores the same InvalidUsernameOrPassword error and redirects to Login with the
        /// path base root as returnUrl, so the actual cause appears only in the log.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> ExternalUserSSOCallback(string provider, string userId, string code, string redirectUri, [FromQuery(Name = "lng")] string language = "")
        {
            string returnUrl = string.IsNullOrEmpty(_pathBase) ? "~/" : _pathBase;
            // compare to test login and token
            var externalLoginProvider = await _elplService.GetProviderAsync(provider);
            if (externalLoginProvider == null)
            {
                _logger?.LogWarning($"External login provider with name '{provider}' does not exist.");
                var err = new UserLoginError(string.Empty, new Dictionary<string, string>
                {
                    { "AuthenticationFailed", "InvalidUsernameOrPassword" }
                }, false);
                await _tmpDataStore.AddOrUpdateAsync(err.Id, err, TimeSpan.FromMinutes(15));
                return RedirectToAction(nameof(Login), new { ule = err.Id, returnUrl });
            }
            // code is Base64 of a UTF-8 key, and the variable named base64 holds the decoded text.
            // That key looks up the stored external token; when nothing is stored, an empty token
            // is sent to the provider. The decoded key, not the token, is later passed to sign-in.
            // A code that is not valid Base64 makes FromBase64String throw.
            var base64 = Encoding.UTF8.GetString(Convert.FromBase64String(code));
            var etm = new ExternalTokensManager(_tmpDataStore);
            var eti = await etm.GetAsync(base64);
            var userProfile = await externalLoginProvider.GetUserAsync(userId, eti?.Token ?? string.Empty);
            if (userProfile == null)
            {
                _logger?.LogWarning($"External user with id '{userId}' does not exist.");
                var err = new UserLoginError(string.Empty, new Dictionary<string, string>
                {
                    { "AuthenticationFailed", "InvalidUsernameOrPassword" }
                }, false);
                await _tmpDataStore.AddOrUpdateAsync(err.Id, err, TimeSpan.FromMinutes(15));
                return RedirectToAction(nameof(Login), new { ule = err.Id, returnUrl });
            }
            string uid = ExternalLoginProviderHelper.BuildExternalUserId(userId, provider);
            var user = await _userService.FindAsync(uid);
            if (user == null)
            {
                _logger?.LogWarning($"External user with name '{userProfile.ExternalUserName}' is not synchronized.");
                var err = new UserLoginError(string.Empty, new Dictionary<string, string>
                {
                    { "AuthenticationFailed", "InvalidUsernameOrPassword" }
                }, false);
                await _tmpDataStore.AddOrUpdateAsync(err.Id, err, TimeSpan.FromMinutes(15));
                return RedirectToAction(nameof(Login), new { ule = err.Id, returnUrl });
            }
            if (!user.Enabled)
            {
                _logger?.LogWarning($"External user with name '{userProfile.ExternalUserName}' is disabled.");
                var err = new UserLoginError(user.Username, new Dictionary<string, string>
                {
                    { "AuthenticationFailed", "InvalidUsernameOrPassword" }
                }, false);
                await _tmpDataStore.AddOrUpdateAsync(err.Id, err, TimeSpan.FromMinutes(15));
                return RedirectToAction(nameof(Login), new { ule = err.Id, returnUrl });
            }
            string sid = null;
            var providerType = UserProviderTypes.ExternalProvider;
            // An absolute, non-file redirectUri is normalised through Uri.AbsoluteUri. Anything
            // else, including relative paths, is kept as given, and LoginToTenantAsync still
            // applies its own checks before redirecting there.
            string redirectUrl = Uri.TryCreate(redirectUri, UriKind.Absolute, out var uri) && !uri.IsFile ? uri.AbsoluteUri : redirectUri;

            // Tenant selection follows the same rules as the other entry points. Sign-in uses the
            // ExternalProvider type, while the default-tenant lookup passes FederationGateway so
            // the local user id is used directly.
            var tenants = (await GetUserTenantsAsync("local", user.Id)).ToList();
            if (tenants.Count == 0)
            {
                return await LoginToTenantAsync(providerType, provider, user.Username, null, base64, null, true, redirectUrl, sid);
            }
            else
            {
                var defaultTenant = await GetUserDefaultTenantAsync(UserProviderTypes.FederationGateway, provider, user.Id);
                if (defaultTenant == null)
                {
                    bool isadmin = await IsSystemAdminAsync("local", user.Id);
                    bool showRoot = isadmin || (await _sysConfigService.GetPreferencesAsync()).ShowGlobalTenant;
                    if (showRoot)
                    {
                        tenants.Insert(0, Consts.GlobalTenant.ToBizModel());
                    }
                    if (1 == tenants.Count)
                    {
                        return await LoginToTenantAsync(providerType, provider, user.Username, null, base64, tenants.First().Id, true, redirectUrl, sid);
                    }
                    else
                    {
                        var loginSession = new UserLoginSessionInfo(providerType, provider, user.Username, null, base64, sid);
                        await _tmpDataStore.AddOrUpdateAsync(loginSession.Id, loginSession, TimeSpan.FromMinutes(15));
                        await SetCustomViewBagAsync();
                        var vm = await _account.BuildLoginToTenantViewModelAsync(new LoginInputModel { ProviderId = provider, ReturnUrl = redirectUrl, RememberLogin = true, Username = user.Username, Password = null }, loginSession, tenants);
                        await SetCustomLanguageViewBagAsync(language, "login-to-tenant");
                        return View(nameof(LoginToTenant), vm);
                    }
                }
                else
                {
                    bool showROOT = string.IsNullOrEmpty(defaultTenant.Id);
                    if (showROOT)
                    {
                        var preferences = await _sysConfigService.GetPreferencesAsync();
                        showROOT = !preferences.ShowGlobalTenant;
                    }
                    if (showROOT)
                    {
                        bool isadmin = await IsSystemAdminAsync("local", user.Id);
                        showROOT = !isadmin;
                    }
                    if (showROOT)
                    {
                        if (1 == tenants.Count)
                        {
                            return await LoginToTenantAsync(providerType, provider, user.Username, null, base64, tenants.First().Id, true, redirectUrl, sid);
                        }
                        else
                        {
                            var loginSession = new UserLoginSessionInfo(providerType, provider, user.Username, null, base64, sid);
                            await _tmpDataStore.AddOrUpdateAsync(loginSession.Id, loginSession, TimeSpan.FromMinutes(15));
                            await SetCustomViewBagAsync();
                            var vm = await _account.BuildLoginToTenantViewModelAsync(new LoginInputModel { ProviderId = provider, ReturnUrl = redirectUrl, RememberLogin = true, Username = user.Username, Password = null }, loginSession, tenants);
                            await SetCustomLanguageViewBagAsync(language, "login-to-tenant");
                            return View(nameof(LoginToTenant), vm);
                        }
                    }
                    else
                    {
                        return await LoginToTenantAsync(providerType, provider, user.Username, null, base64, string.IsNullOrEmpty(defaultTenant.Id) ? null : defaultTenant.Id, true, redirectUrl, sid);
                    }
                }
            }
        }

        [HttpGet]
        public async Task<IActionResult> ExternalUserQRCallback(string provider, string userId, string code, string redirectUri)
        {
            // The QR flow is the SSO flow unchanged, except that no language is passed, so no
            // custom language resources are loaded.
            var rst = await ExternalUserSSOCallback(provider, userId, code, redirectUri);
            return rst;
        }

        /// <summary>
        /// Access denied page
        /// </summary>
        [HttpGet]
        public ActionResult AccessDenied(string returnUrl)
        {
            return View(new AccessDeniedInputModel() { ReturnUrl = returnUrl });
        }

        /// <summary>
        /// Forgot password page
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> ForgotPassword([FromQuery(Name = "lng")] string language = "")
        {
            var securitySettings = await _sysConfigService.GetSecuritySettingsAsync();

            // When self-service reset is turned off, or no security settings exist, the page is
            // reported as not found.
            if (securitySettings == null || !securitySettings.AllowUserResetPassword)
            {
                return NotFound();
            }

            var viewDecoration = await _sysConfigService.GetViewDecorationsAsync();
            ForgotPasswordViewModel vm = new ForgotPasswordViewModel { UserEmail = string.Empty, Logo = viewDecoration.Logo, BgImage = viewDecoration.BgImage };
            await SetCustomViewBagAsync();
            await SetCustomLanguageViewBagAsync(language, "login");
            return View(vm);
        }

        /// <summary>
        /// Forgot password page
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> ForgotPassword(ForgotPasswordInputModel model, [FromQuery(Name = "lng")] string language = "")
        {
            var securitySettings = await _sysConfigService.GetSecuritySettingsAsync();

            // The same switch is checked again on post. When it is off, the user is sent to Login
            // with the path base (or "/") as return URL and the language kept.
            if (securitySettings == null || !securitySettings.AllowUserResetPassword)
            {
                // Do not have permission
                await SetCustomLanguageViewBagAsync(language, "login");
                return RedirectToAction(nameof(Login), new { message = string.Empty, returnUrl = string.IsNullOrEmpty(_pathBase) ? "/" : _pathBase, lng = language });
            }

            var viewDecoration = await _sysConfigService.GetViewDecorationsAsync();
            ForgotPasswordViewModel vm = new ForgotPasswordViewModel { UserEmail = model.UserEmail, BgImage = viewDecoration.BgImage, Logo = viewDecoration.Logo };
            string email = model.UserEmail?.Trim();

            // validate the incpmomg data
            if (string.IsNullOrEmpty(email) || !Util.IsValidEmailAddress(email))
            {
                ModelState.AddModelError("Error", "InvalidEmailError");
            }
            else
            {
                // Find user by email
                var user = await _userService.FindByEmailAsync(email, "local");

                // If the request do not contain a user.
                if (user == null)
                {
                    // An unknown address gets a fixed 2.6-second pause and then the same
                    // confirmation view a successful request shows, so the response does not
                    // reveal whether the address is registered.
                    await Task.Delay(2600);
                    await SetCustomViewBagAsync();
                    await SetCustomLanguageViewBagAsync(language, "login");
                    return View(nameof(ForgotPasswordConfirm), vm);
                }

                // When the user request to reset his passowrd a confirm link will be send to the user email
                // We need to limit the number of requests per a period of time  

                // Find if there are requests exists in the last period of time.
                var currentTime = DateTime.UtcNow; // Use utc time, convert to local time when display to user.
                // Only unconfirmed requests count, and a request younger than one minute blocks a
                // new one. For example, an unconfirmed request 40 seconds old blocks, while one 70
                // seconds old or one already used does not. CreationTime is compared against UTC
                // now.
                var resetPasswordModels = await _resetPasswordService.GetAllAsync(rp => rp.UserId == user.Id && rp.ConfirmTime == null);
                if (resetPasswordModels.Any(rp => currentTime - rp.CreationTime < TimeSpan.FromMinutes(1)))
                {
                    ModelState.AddModelError("Error", "ResetPasswordRequestTooFrequentlyError");
                }
                else
                {
                    string messageBody;
                    var emailSettings = await _sysConfigService.GetEmailSettingsAsync();
                    if (emailSettings == null)
                    {
                        ModelState.AddModelError("Error", "InvalidEmailSettingsError");
                    }
                    else
                    {
                        // The request is built first so the mail can link to its id and code, but
                        // it is saved only after the mail has been sent. A failed send therefore
                        // leaves no record and does not trigger the one-minute limit.
                        var rpModel = new ResetPasswordModel(email, user.Id);
                        var (succeeded, body) = await TryBuildResetPasswordBodyAsync(rpModel, user.Username);
                        messageBody = body;
                        if (!succeeded)
                        {
                            // When the body cannot be built, the helper's error key, such as
                            // EmptyPortalUri, becomes the model error shown to the user.
                            ModelState.AddModelError("Error", messageBody);
                        }
                        else
                        {
                            try
                            {
                                var message = new MailMessage(emailSettings.SenderEmail, email, _localizer["ResetPasswordMailSubject"], messageBody);
                                await _emailSender.SendEmailAsync(message);
                                // Add the request to database.
                                await _resetPasswordService.AddAsync(rpModel);

                                await SetCustomViewBagAsync();
                                await SetCustomLanguageViewBagAsync(language, "login");
                                return View(nameof(ForgotPasswordConfirm), vm);
                            }
                            catch (Exception ex)
                            {
                                _logger?.LogError(ex, "Send reset password email failed.");
                                ModelState.AddModelError("Error", "SendResetPasswordRequestFailedError");
                            }
                        }
                    }
                }
            }

            await SetCustomViewBagAsync();
            await SetCustomLanguageViewBagAsync(language, "login");
            return View(vm);
        }

        /// <summary>
        /// Fills the localized ResetPasswordMailBody template with {0} username, {1} company name
        /// (the preference, or the default name when it is empty), {2} the configured portal URI
        /// with trailing slashes removed, {3} the request id and {4} the encoded code. A blank
        /// portal URI returns false with the EmptyPortalUri error key instead.
        /// </summary>
        private async Task<(bool, string)> TryBuildResetPasswordBodyAsync(ResetPasswordModel model, string username)
        {
            string identityUrl = _config["Portal:Portal:PortalUri"];
            if (string.IsNullOrWhiteSpace(identityUrl))
            {
                return (false, "EmptyPortalUri");
            }

            var sps = await _sysConfigService.GetPreferencesAsync();
            var companyName = sps?.CompanyName;
            if (string.IsNullOrEmpty(companyName))
            {
                companyName = SystemConfigConsts.GetDefaultCompanyName();
            }
            LocalizedString localized = _localizer["ResetPasswordMailBody"];
            var messageBody = string.Format(localized, username, companyName, identityUrl.TrimEnd('/'), model.Id, Util.EncodeResetPasswordCode(model.Code));

            return (true, messageBody);
        }

        [HttpGet]
        public async Task<IActionResult> ForgotPasswordConfirm(string email, [FromQuery(Name = "lng")] string language = "")
        {
            var decoration = await _sysConfigService.GetViewDecorationsAsync();
            var vm = new ForgotPasswordViewModel { UserEmail = email, Logo = decoration.Logo, BgImage = decoration.BgImage };
            await SetCustomViewBagAsync();
            await SetCustomLanguageViewBagAsync(language, "login");
            return View(vm);
        }

        /// <summary>
        /// Show the reset password page if the request is valid, otherwise return 404 NotFound page.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> ResetPassword(string id, string code, [FromQuery(Name = "lng")] string language = "")
        {
            // Missing parameters, an unknown id, or a code that does not match the stored one
            // after decoding all return 404, so bad links look like nonexistent ones.
            if (string.IsNullOrWhiteSpace(id) || string.IsNullOrWhiteSpace(code))
            {
                return new NotFoundResult();
            }

            var model = await _resetPasswordService.FindAsync(id);

            // If tne reset password model does not exist.
            if (model == null || model.Code != Util.DecodeResetPasswordCode(code))
            {
                return new NotFoundResult();
            }

            // If the reset password model exists.
            if (model.ConfirmTime != null)
            {
                // If the password was been reset.
                ModelState.AddModelError("Error", "PasswordAlreadyResetError");
            }
            else if (DateTime.UtcNow > model.ExpireTime)
            {
                // If the reset password request has been expired.
                ModelState.AddModelError("Error", "ExpiredResetPasswordLinkError");
            }
            else if (model.UserId == null || await _userService.FindAsync(model.UserId) == null)
            {
                // the user does not exist.
                ModelState.AddModelError("Error", "UserNotFoundError");
            }

            var decoration = await _sysConfigService.GetViewDecorationsAsync();
            var vm = new ResetPasswordViewModel { Id = id, Code = code, Logo = decoration.Logo, BgImage = decoration.BgImage };
            await SetCustomViewBagAsync();
            await SetCustomLanguageViewBagAsync(language, "login");
            return View(vm);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> ResetPassword(ResetPasswordInputModel model, [FromQuery(Name = "lng")] string language = "")
        {
            var securitySettings = await _sysConfigService.GetSecuritySettingsAsync();
            var viewDecoration = await _sysConfigService.GetViewDecorationsAsync();

            // Checks run in a fixed order and stop at the first failure: missing id or code, empty
            // password, password policy, confirmation mismatch. The stored request is then
            // validated again exactly as in the GET.
            if (model == null || string.IsNullOrWhiteSpace(model.Id) || string.IsNullOrWhiteSpace(model.Code))
            {
                ModelState.AddModelError("Error", "InvalidResetPasswordRequestError");
            }
            else if (string.IsNullOrEmpty(model.NewPassword))
            {
                ModelState.AddModelError("Error", "PasswordEmptyError");
            }
            else if (!PasswordHasher.IsValidPassword(model.NewPassword, securitySettings.PasswordPolicy))
            {
                ModelState.AddModelError("Error", "InvalidPasswordFormatError");
            }
            else if (model.NewPassword != model.ConfirmPassword)
            {
                ModelState.AddModelError("Error", "ConfirmPasswordNotMatchError");
            }
            else
            {
                var model1 = await _resetPasswordService.FindAsync(model.Id);

                // If tne reset password model does not exist.
                if (model1 == null || model1.Code != Util.DecodeResetPasswordCode(model.Code))
                {
                    ModelState.AddModelError("Error", "InvalidResetPasswordCodeError");
                }
                else if (model1.ConfirmTime != null)
                {
                    // If the reset password model exists.
                    // If the password was been reset.
                    ModelState.AddModelError("Error", "PasswordAlreadyResetError");
                }
                else if (DateTime.UtcNow > model1.ExpireTime)
                {
                    // If the reset password request has been expired.
                    ModelState.AddModelError("Error", "ExpiredResetPasswordRequestError");
                }
                else if (model1.UserId == null ||
                         await _userService.FindAsync(model1.UserId) == null)
                {
                    // the user does not exist.
                    ModelState.AddModelError("Error", "UserNotFoundError");
                }
                else
                {
                    // Reset the password.
                    try
                    {
                        // The password is changed before ConfirmTime is set and saved. Setting
                        // ConfirmTime is what makes the link count as used in both ResetPassword
                        // actions. Any exception in these steps shows a generic failure.
                        await _userService.ChangePasswordAsync(model1.UserId, model.NewPassword);
                        model1.ConfirmTime = DateTime.UtcNow;
                        await _resetPasswordService.UpdateAsync(model1);
                        await SetCustomViewBagAsync();
                        await SetCustomLanguageViewBagAsync(language, "login");
                        var vm1 = new ResetPasswordConfirmViewModel { BgImage = viewDecoration.BgImage, Logo = viewDecoration.Logo };
                        return View("ResetPasswordConfirm", vm1);
                    }
                    catch
                    {
                        ModelState.AddModelError("Error", "ResetPasswordFailedError");
                    }
                }
            }

            // On any error the form is shown again with the posted values, including the typed
            // passwords. model may be null here, hence the null-conditional reads.
            await SetCustomViewBagAsync();
            await SetCustomLanguageViewBagAsync(language, "login");
            var vm = new ResetPasswordViewModel
            {
                Id = model?.Id,
                Code = model?.Code,
                NewPassword = model?.NewPassword,
                ConfirmPassword = model?.ConfirmPassword,
                BgImage = viewDecoration.BgImage,
                Logo = viewDecoration.Logo
            };
            return View("ResetPassword", vm);
        }

        [HttpGet]
        public async Task<IActionResult> ResetPasswordConfirm([FromQuery(Name = "lng")] string language = "")
        {
            var decoration = await _sysConfigService.GetViewDecorationsAsync();
            var vm = new ResetPasswordConfirmViewModel { Logo = decoration.Logo, BgImage = decoration.BgImage };
            await SetCustomViewBagAsync();
            await SetCustomLanguageViewBagAsync(language, "login");
            return View(vm);
        }

        [HttpGet]
        public async Task<IActionResult> TrialInfoRegister([FromServices] ITrialInfoRegistrationService trialService, string returnUrl, [FromQuery(Name = "lng")] string language = "")
        {
            // Unregistered: the trial form is shown, prefilled from the trial-info file.
            // Registered: the user is redirected to Login, with "~/" as the return URL when none
            // is given.
            var registered = await trialService.RegisteredAsync();
            if (!registered)
            {
                var trialInfo = await TrialInfoModel.ReadFromFileAsync("/cyravex/Server/.trialinfo");
                await SetCustomLanguageViewBagAsync(language, "trial-info-register");
                return View(new TrialInfoViewModel(trialInfo, returnUrl));
            }

            // Redirect to login page
            StringBuilder sb = new StringBuilder();
            sb.Append(_pathBase);
            sb.Append("/Account/Login");
            sb.Append("?ReturnUrl=");
            sb.Append(string.IsNullOrWhiteSpace(returnUrl) ? "~/" : returnUrl);
            if (!string.IsNullOrEmpty(language))
            {
                sb.Append($"&lng={language}");
            }
            return this.Redirect(sb.ToString());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> TrialInfoRegister(TrialInfoViewModel trialInfo, [FromServices] ITrialInfoRegistrationService trialService, [FromQuery(Name = "lng")] string language = "")
        {
            // Invalid or missing input redisplays the form with an InvalidTrialInfo error and
            // leaves registration and the file untouched.
            if (trialInfo == null || !trialInfo.IsValid())
            {
                ModelState.AddModelError("Error", "InvalidTrialInfo");
                
                await SetCustomLanguageViewBagAsync(language, "trial-info-register");
                return View(trialInfo);
            }

            // Registration runs only while nothing is registered yet. A failure is only logged, so
            // the user proceeds to Login either way, and the trial file is removed regardless.
            var registered = await trialService.RegisteredAsync();
            if (!registered)
            {
                try
                {
                    // PreferredContact is sent as its string form, and the last argument is a
                    // fixed source label.
                    await trialService.RegisterAsync(new TrialInfoModel(
                        trialInfo.Name,
                        trialInfo.Company,
                        trialInfo.Email,
                        trialInfo.Phone,
                        trialInfo.Country,
                        trialInfo.State,
                        trialInfo.City,
                        trialInfo.PreferredContact.ToString(),
                        "Docker"));
                }
                catch (Exception ex)
                {
                    _logger?.LogWarning(ex, "Register trial information failed.");
                }
            }

            try { System.IO.File.Delete("/cyravex/Server/.trialinfo"); } catch { }

            // Redirect to login page
            string returnUrl = string.IsNullOrWhiteSpace(trialInfo.ReturnUrl) ? "~/" : trialInfo.ReturnUrl;
            StringBuilder sb = new StringBuilder();
            sb.Append(_pathBase);
            sb.Append("/Account/Login");
            sb.Append("?ReturnUrl=");
            sb.Append(returnUrl);
            if (!string.IsNullOrEmpty(language))
            {
                sb.Append($"&lng={language}");
            }
            return this.Redirect(sb.ToString());
        }

        /// <summary>
        /// Licence registration page, where Login sends a CN server that has no licence.
        /// </summary>
        [HttpGet("/LicenseRegister")]
        public IActionResult LicenseRegister()
        {
            return View();
        }

        [HttpGet]
        public async Task<IActionResult> SSOCallback(string scheme, string returnUrl, [FromQuery(Name = "lng")] string language = "")
        {
            // Works like ExternalLoginCallback but for configured SSO schemes. A missing principal
            // throws, with the scheme named in the message.
            var info = await HttpContext.AuthenticateAsync(IdentityServer4.IdentityServerConstants.ExternalCookieAuthenticationScheme);
            var tempUser = info?.Principal;
            if (tempUser == null)
            {
                string message = $"Authenticate SSO user failed with scheme '{scheme}', no user principal fetched.";
                _logger.LogError(message);                
                throw new Exception(message);
            }
            // read external identity from the temporary cookie
            var externalClaims = info.Properties.Items.Select(p => new Claim(p.Key, p.Value ?? string.Empty)).ToList();

            // try to determine the unique id of the external user (issued by the provider)
            // the most common claim type for that are the sub claim and the NameIdentifier
            // depending on the external provider, some other claim type might be used
            var claims = tempUser.Claims.ToList();
            claims.AddRange(externalClaims);
            // Here the user id claim is the first sub or userid claim, compared ignoring case.
            // Without one, the temporary cookie is removed and the user lands on the access-denied
            // page with the return URL.
            var userIdClaim = claims.FirstOrDefault(x => x.Type.IgnoreCaseEquals(JwtClaimTypes.Subject) || x.Type.IgnoreCaseEquals("userid"));
            if (userIdClaim == null)
            {
                _logger.LogWarning("External user authentication failed, no user id claim fetched.");
                await HttpContext.SignOutAsync(IdentityServer4.IdentityServerConstants.ExternalCookieAuthenticationScheme);
                return this.Redirect(_pathBase + "/account/accessdenied?returnUrl=" + returnUrl);
            }
            else
            {
                claims.Remove(userIdClaim);
            }

            // retrieve the authentication type.
            var provider = info.Properties.Items[".AuthScheme"];
            var username = !string.IsNullOrEmpty(tempUser.Identity.Name) ? tempUser.Identity.Name :
                      claims.FirstOrDefault(c => c.Type.Equals(ClaimTypes.Name) || c.Type.Equals(JwtClaimTypes.Name))?.Value;
            var user = await _userService.FindByNameAsync(username, provider);
            if (user == null)
            {
                // Unknown users are rejected unless the SSO configuration sets
                // AllowIncognizantUser. When it is set, they are provisioned under an id built
                // from the id claim and the provider.
                var ssoConfig = SSOConfigHelper.GetSSOConfig(_config);
                if (!ssoConfig.AllowIncognizantUser)
                {
                    _logger.LogWarning($"The external user '{username}' is not allowed to access this application.");
                    await HttpContext.SignOutAsync(IdentityServer4.IdentityServerConstants.ExternalCookieAuthenticationScheme);
                    return this.Redirect(_pathBase + "/account/accessdenied?returnUrl=" + returnUrl);
                }
            }
            if (user == null)
            {
                try
                {
                    // auto-provision the new external user
                    var uid = ExternalLoginProviderHelper.BuildExternalUserId(userIdClaim.Value, provider);
                    user = await AddExternalUserAsync(uid, username, provider, claims);
                }
                catch
                {
                    _logger.LogWarning($"Add external user '{username}' failed.");
                    return this.Redirect(string.IsNullOrEmpty(_pathBase) ? "~/" : _pathBase);
                }
            }
            else
            {
                if (!user.Enabled)
                {
                    _logger.LogWarning($"The external user '{username}' is disabled.");
                    await HttpContext.SignOutAsync(IdentityServer4.IdentityServerConstants.ExternalCookieAuthenticationScheme);
                    return this.Redirect(_pathBase + "/account/accessdenied?returnUrl=" + returnUrl);
                }
            }

            try
            {
                // issue authentication cookie for user
                List<string> keys = new List<string> { ".sessionState", ".Token.service_ticket", "session_id" };
                var item = info.Properties.Items.FirstOrDefault(i => keys.Contains(i.Key, StringComparer.OrdinalIgnoreCase));
                string sid = item.Value;
                var providerType = UserProviderTypes.FederationGateway;
                var etManager = new ExternalTokensManager(_tmpDataStore);
                // As in ExternalLoginCallback, a random secret is registered and the returned code
                // serves as the FederationGateway token, with tenants resolved as for a local
                // user.
                var sCode = await etManager.AddAsync(provider, user.Id, user.Username, SecretGenerator.RandomSecret(32));
                var tenants = (await GetUserTenantsAsync("local", user.Id)).ToList();
                if (tenants.Count == 0)
                {
                    return await LoginToTenantAsync(UserProviderTypes.FederationGateway, provider, user.Username, null, sCode, null, true, returnUrl, sid);
                }
                else
                {
                    var defaultTenant = await GetUserDefaultTenantAsync(providerType, provider, user.Id);
                    if (defaultTenant == null)
                    {
                        bool isadmin = await IsSystemAdminAsync("local", user.Id);
                        bool showRoot = isadmin || (await _sysConfigService.GetPreferencesAsync()).ShowGlobalTenant;
                        if (showRoot)
                        {
                            tenants.Insert(0, Consts.GlobalTenant.ToBizModel());
                        }
                        if (1 == tenants.Count)
                        {
                            return await LoginToTenantAsync(UserProviderTypes.FederationGateway, provider, user.Username, null, sCode, tenants.First().Id, true, returnUrl, sid);
                        }
                        else
                        {
                            var loginSession = new UserLoginSessionInfo(providerType, provider, user.Username, null, sCode, sid);
                            await _tmpDataStore.AddOrUpdateAsync(loginSession.Id, loginSession, TimeSpan.FromMinutes(15));
                            await SetCustomViewBagAsync();
                            var vm = await _account.BuildLoginToTenantViewModelAsync(new LoginInputModel { ProviderId = provider, ReturnUrl = returnUrl, RememberLogin = true, Username = user.Username, Password = null }, loginSession, tenants);
                            await SetCustomLanguageViewBagAsync(language, "login-to-tenant");
                            return View(nameof(LoginToTenant), vm);
                        }
                    }
                    else
                    {
                        bool showROOT = string.IsNullOrEmpty(defaultTenant.Id);
                        if (showROOT)
                        {
                            var preferences = await _sysConfigService.GetPreferencesAsync();
                            showROOT = !preferences.ShowGlobalTenant;
                        }
                        if (showROOT)
                        {
                            bool isadmin = await IsSystemAdminAsync("local", user.Id);
                            showROOT = !isadmin;
                        }
                        if (showROOT)
                        {
                            if (1 == tenants.Count)
                            {
                                return await LoginToTenantAsync(providerType, provider, user.Username, null, sCode, tenants.First().Id, true, returnUrl, sid);
                            }
                            else
                            {
                                var loginSession = new UserLoginSessionInfo(providerType, provider, user.Username, null, sCode, sid);
                                await _tmpDataStore.AddOrUpdateAsync(loginSession.Id, loginSession, TimeSpan.FromMinutes(15));
                                await SetCustomViewBagAsync();
                                var vm = await _account.BuildLoginToTenantViewModelAsync(new LoginInputModel { ProviderId = provider, ReturnUrl = returnUrl, RememberLogin = true, Username = user.Username, Password = null }, loginSession, tenants);
                                await SetCustomLanguageViewBagAsync(language, "login-to-tenant");
                                return View(nameof(LoginToTenant), vm);
                            }
                        }
                        else
                        {
                            return await LoginToTenantAsync(providerType, provider, user.Username, null, sCode, string.IsNullOrEmpty(defaultTenant.Id) ? null : defaultTenant.Id, true, returnUrl, sid);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger?.LogError(e, e.Message);
                return this.Redirect(string.IsNullOrEmpty(_pathBase) ? "~/" : _pathBase);
            }
            finally
            {
                // delete temporary cookie used during external authentication
                try
                {
                    // A failure to delete the temporary cookie is caught and written to the
                    // console. An exception thrown from finally would otherwise replace the result
                    // already chosen in the try or catch.
                    await HttpContext.SignOutAsync(IdentityServer4.IdentityServerConstants.ExternalCookieAuthenticationScheme);
                }
                catch (Exception ex)
                {
                   Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Receives CAS back-channel logout posts. It takes the logoutRequest form field (key
        /// matched ignoring case), cuts out the text between the SessionIndex tags, and removes the
        /// ticket stored under it. For example, with the start tag at index 0 and the value "ST-1",
        /// sidx is 0, eidx is 24 and Substring(20, 4) gives "ST-1". The reply is always 200 OK.
        /// </summary>
        [HttpPost("/account/cas-slo")]
        public async Task<IActionResult> CasSingleLogout([FromServices] ITicketStore ticketStore)
        {
            string logoutRequest = "logoutRequest";
            string sessionStart = "<samlp:SessionIndex>";
            string sessionEnd = "</samlp:SessionIndex>";

            try
            {
                var form = await HttpContext.Request.ReadFormAsync(HttpContext.RequestAborted);
                // First throws when there is no logoutRequest field; the catch below turns that
                // into a debug log entry.
                var value = form.First(d => string.Equals(d.Key, logoutRequest, StringComparison.OrdinalIgnoreCase)).Value[0];
                if(!string.IsNullOrWhiteSpace(value))
                {
                    int sidx = value.IndexOf(sessionStart);
                    int eidx = value.IndexOf(sessionEnd);
                    // Both tags must be present, with the end tag after the start tag. Otherwise
                    // nothing is removed and the request still succeeds.
                    if (sidx != -1 && eidx != -1 && eidx > sidx)
                    {
                        string session = value.Substring(sidx + sessionStart.Length, eidx - sidx - sessionStart.Length);
                        if (!string.IsNullOrWhiteSpace(session))
                        {
                            await ticketStore.RemoveAsync(session);
                            _logger?.LogDebug($"Remove CAS session '{session}'.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.LogDebug(ex, "Error occurs when performing CAS single logout.");
            }

            return Ok();
        }


        /// <summary>
        /// Handles OIDC front-channel logout by removing the ticket stored under the sid query
        /// value when one is present. A missing sid does nothing, errors are logged at debug level,
        /// and the reply is always 200 OK.
        /// </summary>
        [HttpGet("/account/oidc-slo")]
        public async Task<IActionResult> OidcSingleLogout([FromServices] ITicketStore ticketStore)
        {
            try
            {
                var sid = this.HttpContext.Request.Query.FirstOrDefault(q => q.Key == "sid").Value;
                if (!string.IsNullOrEmpty(sid))
                {
                    await ticketStore.RemoveAsync(sid);
                    _logger?.LogDebug($"Remove OIDC session '{sid}'.");
                }
            }
            catch (Exception ex)
            {
                _logger?.LogDebug(ex, "Error occurs when performing OIDC single logout.");
            }
            
            return Ok();
        }
    }
}
