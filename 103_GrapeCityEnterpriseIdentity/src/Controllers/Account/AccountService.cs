using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using GrapeCity.Enterprise.Identity.Global;
using IdentityServer4.Extensions;
using IdentityServer4.Services;
using IdentityServer4.Stores;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace GrapeCity.Enterprise.Identity.Controllers.Account
{
    /// <summary>
    /// Builds the models of the login, tenant choice and logout pages from the token server's
    /// request context, the authentication schemes and the system look.
    /// </summary>
    public class AccountService
    {
        private readonly IIdentityServerInteractionService _interaction;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IClientStore _clientStore;
        private readonly IExternalLoginProviderLoadService _elplService;
        private readonly ISystemConfigManagementService _sysConfigService;
        private readonly IAuthenticationSchemeProvider _schemeProvider;
        private readonly IConfiguration _config;

        public AccountService(
            IIdentityServerInteractionService interaction,
            IHttpContextAccessor httpContextAccessor,
            IClientStore clientStore,
            IExternalLoginProviderLoadService elplService,
            ISystemConfigManagementService sysConfigService,
            IAuthenticationSchemeProvider schemeProvider,
            IConfiguration config)
        {
            _interaction = interaction;
            _httpContextAccessor = httpContextAccessor;
            _clientStore = clientStore;
            _elplService = elplService;
            _sysConfigService = sysConfigService;
            _schemeProvider = schemeProvider;
            _config = config;
        }

        public async Task<LoginViewModel> BuildLoginViewModelAsync(string returnUrl)
        {
            var context = await _interaction.GetAuthorizationContextAsync(returnUrl);
            var schemes = await _schemeProvider.GetAllSchemesAsync();
            var providers = schemes
                .Where(x => x.DisplayName != null || AccountOptions.WindowsAuthenticationSchemes.Contains(x.Name, StringComparer.OrdinalIgnoreCase))
                .Select(x => new ExternalProvider { DisplayName = x.DisplayName ?? x.Name, AuthenticationScheme = x.Name })
                .ToList();

            var allowLocal = true;
            if (context?.ClientId != null)
            {
                var client = await _clientStore.FindEnabledClientByIdAsync(context.ClientId);
                if (client != null)
                {
                    allowLocal = client.EnableLocalLogin;
                    if (client.IdentityProviderRestrictions != null && client.IdentityProviderRestrictions.Any())
                    {
                        providers = providers.Where(p => client.IdentityProviderRestrictions.Contains(p.AuthenticationScheme)).ToList();
                    }
                }
            }

            var decorations = await _sysConfigService.GetViewDecorationsAsync();
            return new LoginViewModel
            {
                AllowRememberLogin = AccountOptions.AllowRememberLogin,
                EnableLocalLogin = allowLocal && AccountOptions.AllowLocalLogin,
                ReturnUrl = returnUrl,
                Username = context?.LoginHint,
                ExternalProviders = providers,
                Logo = decorations?.Logo,
                BgImage = decorations?.BgImage
            };
        }

        public async Task<LoginViewModel> BuildLoginViewModelAsync(LoginInputModel model)
        {
            var vm = await BuildLoginViewModelAsync(model.ReturnUrl);
            vm.Username = model.Username;
            vm.ProviderId = model.ProviderId;
            vm.RememberLogin = model.RememberLogin;
            return vm;
        }

        public async Task<LoginToTenantViewModel> BuildLoginToTenantViewModelAsync(LoginInputModel model, UserLoginSessionInfo loginSession, IEnumerable<TenantBizModel> tenants)
        {
            var decorations = await _sysConfigService.GetViewDecorationsAsync();
            return new LoginToTenantViewModel
            {
                SCode = loginSession.Id,
                Provider = loginSession.ProviderName,
                UserName = loginSession.UserName,
                RememberLogin = model.RememberLogin,
                ReturnUrl = model.ReturnUrl,
                Tenants = tenants,
                Logo = decorations?.Logo,
                BgImage = decorations?.BgImage
            };
        }

        public async Task<LogoutViewModel> BuildLogoutViewModelAsync(string logoutId)
        {
            var vm = new LogoutViewModel { LogoutId = logoutId, ShowLogoutPrompt = AccountOptions.ShowLogoutPrompt };
            var user = _httpContextAccessor.HttpContext?.User;
            if (user?.Identity.IsAuthenticated != true)
            {
                // not signed in: just show the logged out page
                vm.ShowLogoutPrompt = false;
                return vm;
            }

            var context = await _interaction.GetLogoutContextAsync(logoutId);
            if (context?.ShowSignoutPrompt == false)
            {
                // the request came from the token server itself, so no prompt is needed
                vm.ShowLogoutPrompt = false;
            }

            return vm;
        }

        public async Task<LoggedOutViewModel> BuildLoggedOutViewModelAsync(string logoutId)
        {
            var logout = await _interaction.GetLogoutContextAsync(logoutId);
            var vm = new LoggedOutViewModel
            {
                AutomaticRedirectAfterSignOut = AccountOptions.AutomaticRedirectAfterSignOut,
                PostLogoutRedirectUri = logout?.PostLogoutRedirectUri,
                ClientName = string.IsNullOrEmpty(logout?.ClientName) ? logout?.ClientId : logout?.ClientName,
                SignOutIframeUrl = logout?.SignOutIFrameUrl,
                LogoutId = logoutId
            };

            var httpContext = _httpContextAccessor.HttpContext;
            var user = httpContext?.User;
            if (user?.Identity.IsAuthenticated == true)
            {
                var idp = user.FindFirst("idp")?.Value;
                if (idp != null && idp != IdentityServer4.IdentityServerConstants.LocalIdentityProvider)
                {
                    var providerSupportsSignout = await httpContext.GetSchemeSupportsSignOutAsync(idp);
                    if (providerSupportsSignout)
                    {
                        if (vm.LogoutId == null)
                        {
                            // a logout context is needed to sign out of the external provider too
                            vm.LogoutId = await _interaction.CreateLogoutContextAsync();
                        }

                        vm.ExternalAuthenticationScheme = idp;
                    }
                }
            }

            return vm;
        }
    }
}
