/*
 * Declares the system configuration storage contract, keyed by int, mapping SystemConfigModel to
 * SystemConfigBizModel. It updates branding and policy settings one at a time. It also reads or
 * writes grouped settings: email, security, custom view, preferences and view decorations.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Database.Interfaces
{
    public interface ISystemConfigManagementService: IModelManagementService<int, SystemConfigModel, SystemConfigBizModel>
    {
        Task UpdateCompanyNameAsync(string name);

        Task UpdateSysIconAsync(string icon);


        Task UpdateLogoAsync(string logo);

        Task UpdateBgImageAsync(string bgImage);


        Task UpdatePasswordPolicyAsync(PasswordPolicy policy);

        Task UpdateLockedTimeAsync(int time);

        Task UpdateCss(string css);

        Task UpdateHtml(string html);

        Task<EmailSettingSMTPSettings> GetEmailSettingsAsync();
        Task AddOrUpdateEmailSettingsAsync(EmailSettingSMTPSettings model);

        Task<SystemConfigSecuritySettings> GetSecuritySettingsAsync();

        Task UpdateSecuritySettingsAsync(SystemConfigSecuritySettings model);

        Task<SystemConfigCustomView> GetCustomViewAsync();

        Task<SystemConfigPreferences> GetPreferencesAsync();

        Task<SystemConfigViewDecorations> GetViewDecorationsAsync();

        Task UpdateGlobalTenantSettingAsync(bool show);

        /// <summary>
        /// These are async forms of the base synchronous FirstOrDefault calls, and they take no
        /// predicate.
        /// </summary>
        Task<SystemConfigModel> FirstOrDefaultAsync();
        Task<SystemConfigBizModel> FirstOrDefaultBizModelAsync();
    }
}
