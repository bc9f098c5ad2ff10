using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Models;

namespace GrapeCity.Enterprise.Identity.Controllers.Account
{
    /// <summary>
    /// Options of the login pages.
    /// </summary>
    public static class AccountOptions
    {
        public static bool AllowLocalLogin = true;

        public static bool AllowRememberLogin = true;

        public static bool ShowLogoutPrompt = false;

        public static bool AutomaticRedirectAfterSignOut = true;

        /// <summary>
        /// Schemes of Windows authentication, which does not redirect.
        /// </summary>
        public static readonly string[] WindowsAuthenticationSchemes = { "Windows", "Negotiate" };

        public static readonly string WindowsAuthenticationProviderName = "Windows";
    }

    /// <summary>
    /// The login form as posted; the password comes obfuscated by the page (see Util.Base64Decode).
    /// </summary>
    public class LoginInputModel
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string ProviderId { get; set; }

        public bool RememberLogin { get; set; }

        public string ReturnUrl { get; set; }
    }

    /// <summary>
    /// An external login the page offers.
    /// </summary>
    public class ExternalProvider
    {
        public string DisplayName { get; set; }

        public string AuthenticationScheme { get; set; }
    }

    public class LoginViewModel : LoginInputModel
    {
        public bool AllowRememberLogin { get; set; } = true;

        public bool EnableLocalLogin { get; set; } = true;

        public string Logo { get; set; }

        public string BgImage { get; set; }

        public IEnumerable<ExternalProvider> ExternalProviders { get; set; } = Enumerable.Empty<ExternalProvider>();

        public IEnumerable<ExternalProvider> VisibleExternalProviders => ExternalProviders.Where(x => !string.IsNullOrWhiteSpace(x.DisplayName));

        public bool IsExternalLoginOnly => EnableLocalLogin == false && ExternalProviders?.Count() == 1;

        public string ExternalLoginScheme => IsExternalLoginOnly ? ExternalProviders?.SingleOrDefault()?.AuthenticationScheme : null;
    }

    /// <summary>
    /// The tenant chosen for a sign-in kept under SCode (the login session's id).
    /// </summary>
    public class LoginToTenantInputModel
    {
        public string SCode { get; set; }

        public string TenantId { get; set; }

        public bool RememberLogin { get; set; }

        public string ReturnUrl { get; set; }
    }

    /// <summary>
    /// The page to pick the tenant to sign in to.
    /// </summary>
    public class LoginToTenantViewModel : LoginToTenantInputModel
    {
        public string Provider { get; set; }

        public string UserName { get; set; }

        public string Logo { get; set; }

        public string BgImage { get; set; }

        public IEnumerable<TenantBizModel> Tenants { get; set; } = Enumerable.Empty<TenantBizModel>();
    }

    public class LogoutInputModel
    {
        public string LogoutId { get; set; }
    }

    public class LogoutViewModel : LogoutInputModel
    {
        public bool ShowLogoutPrompt { get; set; } = true;
    }

    public class LoggedOutViewModel
    {
        public string PostLogoutRedirectUri { get; set; }

        public string ClientName { get; set; }

        public string SignOutIframeUrl { get; set; }

        public bool AutomaticRedirectAfterSignOut { get; set; }

        public string LogoutId { get; set; }

        public bool TriggerExternalSignout => ExternalAuthenticationScheme != null;

        public string ExternalAuthenticationScheme { get; set; }
    }

    public class AccessDeniedInputModel
    {
        public string ReturnUrl { get; set; }
    }

    public class ForgotPasswordInputModel
    {
        public string UserEmail { get; set; }
    }

    public class ForgotPasswordViewModel : ForgotPasswordInputModel
    {
        public string Logo { get; set; }

        public string BgImage { get; set; }
    }

    public class ResetPasswordInputModel
    {
        public string Id { get; set; }

        public string Code { get; set; }

        public string NewPassword { get; set; }

        public string ConfirmPassword { get; set; }
    }

    public class ResetPasswordViewModel : ResetPasswordInputModel
    {
        public string Logo { get; set; }

        public string BgImage { get; set; }
    }

    public class ResetPasswordConfirmViewModel
    {
        public string Logo { get; set; }

        public string BgImage { get; set; }
    }

    /// <summary>
    /// An external login provider's user signing in with its access token.
    /// </summary>
    public class ExternalUserCredentialModel
    {
        public string Provider { get; set; }

        public string UserId { get; set; }

        public string AccessToken { get; set; }
    }

    /// <summary>
    /// The trial registration form.
    /// </summary>
    public class TrialInfoViewModel
    {
        public TrialInfoViewModel()
        {
        }

        public TrialInfoViewModel(TrialInfoModel trialInfo, string returnUrl)
        {
            ReturnUrl = returnUrl;
            if (trialInfo != null)
            {
                Name = trialInfo.Name;
                Company = trialInfo.Company;
                Email = trialInfo.Email;
                Phone = trialInfo.Phone;
                Country = trialInfo.Country;
                State = trialInfo.State;
                City = trialInfo.City;
                if (System.Enum.TryParse(trialInfo.PreferredContact, true, out PreferredContactMode mode))
                {
                    PreferredContact = mode;
                }
            }
        }

        public string Name { get; set; }

        public string Company { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string Country { get; set; }

        public string State { get; set; }

        public string City { get; set; }

        public PreferredContactMode PreferredContact { get; set; }

        public string ReturnUrl { get; set; }

        /// <summary>
        /// Name, company and a valid e-mail address are required.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrWhiteSpace(Name)
                   && !string.IsNullOrWhiteSpace(Company)
                   && Utility.Util.IsValidEmailAddress(Email);
        }
    }
}
