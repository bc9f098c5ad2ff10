/*
 * Reads and writes system-wide configuration kept as JSON text in tenant settings rows whose
 * tenant id is null. Each settings group ("Preferences", "CustomView", "SecuritySettings",
 * "ViewDecorations") is its own row under the "SystemConfig" plugin key. Reads use an untracked
 * query and deserialize the row text into the group type. Updates load the tracked row,
 * deserialize it, apply a lambda, serialize the result back and save. The "SystemConfig" rows must
 * already exist, since a missing row throws instead of being created. SMTP settings live in a
 * separate "EmailSetting" row that is created on demand, and Google tokens from them go to the
 * injected data store.
 */
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Exceptions;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Util.Store;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JsonSerializer = Newtonsoft.Json.JsonConvert;

namespace GrapeCity.Enterprise.Identity.Database.Services
{
    public class SystemConfigManagementService
        : ModelManagementServiceBase<int, SystemConfigModel, SystemConfigBizModel>, ISystemConfigManagementService
    {
        /// <summary>
        /// Only AddOrUpdateEmailSettingsAsync uses this, to persist a Google token response under
        /// its key.
        /// </summary>
        private readonly IDataStore _dataStore;
        public SystemConfigManagementService(ISDbContext dbContext, IDataStore dataStore) : base(dbContext)
        {
            _dataStore = dataStore;
        }

        /// <summary>
        /// Runs four sequential queries, one per group. A group whose row is missing, or whose text
        /// is null, stays null on the returned model.
        /// </summary>
        private async Task<SystemConfigModel> GetSystemConfigModelAsync()
        {
            var model = new SystemConfigModel();
            
            model.Preferences = await GetSystemConfigSettingGroupAsync<SystemConfigPreferences>("Preferences");
            model.CustomView = await GetSystemConfigSettingGroupAsync<SystemConfigCustomView>("CustomView");
            model.SecuritySettings = await GetSystemConfigSettingGroupAsync<SystemConfigSecuritySettings>("SecuritySettings");
            model.ViewDecorations = await GetSystemConfigSettingGroupAsync<SystemConfigViewDecorations>("ViewDecorations");
            return model;
        }

        public async Task<SystemConfigModel> FirstOrDefaultAsync()
        {
            var model = await GetSystemConfigModelAsync();
            return model;
        }
        public async Task<SystemConfigBizModel> FirstOrDefaultBizModelAsync()
        {
            var m = await FirstOrDefaultAsync();
            // FirstOrDefaultAsync always returns a new model, so ToBizModel always runs here; only
            // the group properties inside it can be null.
            return m?.ToBizModel();
        }

        /// <summary>
        /// Runs four independent read-modify-save cycles, each ending in its own SaveChangesAsync.
        /// A failure in a later group leaves the earlier groups already saved. The model and all
        /// four of its group properties must be non-null.
        /// </summary>
        public override async Task UpdateAsync(SystemConfigModel model)
        {
            await UpdateSystemConfigSettingGroupAsync<SystemConfigPreferences>("Preferences", p =>
            {
                p.CompanyName = model.Preferences.CompanyName;
                p.SysIcon = model.Preferences.SysIcon;
                p.ShowGlobalTenant = model.Preferences.ShowGlobalTenant;
            });

            await UpdateSystemConfigSettingGroupAsync<SystemConfigViewDecorations>("ViewDecorations", d =>
            {
                d.Logo = model.ViewDecorations.Logo;
                d.BgImage = model.ViewDecorations.BgImage;
            });

            await UpdateSystemConfigSettingGroupAsync<SystemConfigCustomView>("CustomView", c =>
            {
                c.LoginPageTip = model.CustomView.LoginPageTip;
                c.Css = model.CustomView.Css;
                c.Html = model.CustomView.Html;
            });

            await UpdateSystemConfigSettingGroupAsync<SystemConfigSecuritySettings>("SecuritySettings", s =>
            {
                s.PasswordPolicy = model.SecuritySettings.PasswordPolicy;
                s.LockedTime = model.SecuritySettings.LockedTime;
                s.AllowUserResetPassword = model.SecuritySettings.AllowUserResetPassword;
                // Null lifetimes fall back to 0 and 14 on this path and are not clamped, whereas
                // UpdateSecuritySettingsAsync uses 0 and 30 and clamps. For example, a null
                // remember-login lifetime stores 14 here but 30 there.
                s.DefaultCookieLifetime = model.SecuritySettings.DefaultCookieLifetime ?? 0;
                s.CookieLifetimeForRememberLogin = model.SecuritySettings.CookieLifetimeForRememberLogin ?? 14;
            });
        }

        /// <summary>
        /// The class constraint lets the method return null when the group row or its text is
        /// missing.
        /// </summary>
        private async Task<TSettingModel> GetSystemConfigSettingGroupAsync<TSettingModel>(string settingsGroupKey)
            where TSettingModel : class
        {
            // AsNoTracking fits here because the row is only deserialized and never saved back. A
            // row matches on plugin key, group key and a null tenant id; if several match, the
            // first one returned is used.
            var m = await DbContext.TenantSettings.AsNoTracking().FirstOrDefaultAsync(ts =>
                ts.PluginKey == "SystemConfig" 
                && ts.SettingsGroupKey == settingsGroupKey 
                && ts.TenantId == null);

            // When m is null, m?.SettingsText is also null, so a missing row and a row with null
            // text both yield null.
            return m?.SettingsText == null ? null : JsonSerializer.DeserializeObject<TSettingModel>(m.SettingsText);
        }

        /// <summary>
        /// Shared by every group update. The lambda mutates the deserialized object, so properties
        /// it doesn't touch keep their stored values.
        /// </summary>
        private async Task UpdateSystemConfigSettingGroupAsync<TSettingModel>(string settingsGroupKey, Action<TSettingModel> modelUpdateAction)
        {
            // A tracked query, unlike the read path, so that the change to SettingsText below is
            // picked up on save.
            var setting = DbContext.TenantSettings.FirstOrDefault(ts =>
            ts.PluginKey == "SystemConfig"
            && ts.SettingsGroupKey == settingsGroupKey
            && ts.TenantId == null);

            if (setting == null)
            {
                throw new RecordNotFoundException($"Record not found. PluginKey: '{"SystemConfig"}', SettingsGroupKey: '{settingsGroupKey}'.");
            }
            // If the stored text deserializes to null (for example, the JSON literal null), the
            // update is skipped and nothing is saved, with no error.
            var settingModel = JsonSerializer.DeserializeObject<TSettingModel>(setting.SettingsText);
            if (settingModel != null)
            {
                modelUpdateAction(settingModel);
                setting.SettingsText = JsonSerializer.SerializeObject(settingModel);
                // Update marks the whole entity as modified, so the save writes all of its
                // columns, not only SettingsText.
                DbContext.TenantSettings.Update(setting);
                await DbContext.SaveChangesAsync();
            }
        }

        #region Public

        #region Fragment management

        /// <summary>
        /// Each single-property update rewrites the whole group's JSON but changes just one
        /// property. Two such calls on the same group run as two separate load-and-save cycles.
        /// </summary>
        public async Task UpdateCompanyNameAsync(string name) // CompanyName
        {
            await UpdateSystemConfigSettingGroupAsync<SystemConfigPreferences>("Preferences", preferences => preferences.CompanyName = name);
        }

        public async Task UpdateSysIconAsync(string icon) // Sysicon
        {
            await UpdateSystemConfigSettingGroupAsync<SystemConfigPreferences>("Preferences", preferences => preferences.SysIcon = icon);
        }

        public async Task UpdateLogoAsync(string logo) // Logo
        {
            await UpdateSystemConfigSettingGroupAsync<SystemConfigViewDecorations>("ViewDecorations", decorations => decorations.Logo = logo);
        }

        public async Task UpdateBgImageAsync(string bgImage) // Bg
        {
            await UpdateSystemConfigSettingGroupAsync<SystemConfigViewDecorations>("ViewDecorations", decorations => decorations.BgImage = bgImage);
        }

        public async Task UpdatePasswordPolicyAsync(PasswordPolicy policy)
        {
            await UpdateSystemConfigSettingGroupAsync<SystemConfigSecuritySettings>("SecuritySettings", securitySettings => securitySettings.PasswordPolicy = policy);
        }

        /// <summary>
        /// The value is stored as given, with no range adjustment here.
        /// </summary>
        public async Task UpdateLockedTimeAsync(int time)
        {
            await UpdateSystemConfigSettingGroupAsync<SystemConfigSecuritySettings>("SecuritySettings", securitySettings => securitySettings.LockedTime = time);
        }

        public async Task UpdateCss(string css)
        {
            await UpdateSystemConfigSettingGroupAsync<SystemConfigCustomView>("CustomView", customView => customView.Css = css);
        }

        public async Task UpdateHtml(string html)
        {
            await UpdateSystemConfigSettingGroupAsync<SystemConfigCustomView>("CustomView", customView => customView.Html = html);
        }

        /// <summary>
        /// Like the other group getters, this returns null rather than throwing when the row is
        /// absent.
        /// </summary>
        public Task<SystemConfigCustomView> GetCustomViewAsync()
        {
            return GetSystemConfigSettingGroupAsync<SystemConfigCustomView>("CustomView");
        }

        public Task<SystemConfigPreferences> GetPreferencesAsync()
        {
            return GetSystemConfigSettingGroupAsync<SystemConfigPreferences>("Preferences");
        }

        public Task<SystemConfigViewDecorations> GetViewDecorationsAsync()
        {
            return GetSystemConfigSettingGroupAsync<SystemConfigViewDecorations>("ViewDecorations");
        }

        public Task<SystemConfigSecuritySettings> GetSecuritySettingsAsync()
        {
            return GetSystemConfigSettingGroupAsync<SystemConfigSecuritySettings>("SecuritySettings");
        }

        public async Task UpdateSecuritySettingsAsync(SystemConfigSecuritySettings model)
        {
            await UpdateSystemConfigSettingGroupAsync<SystemConfigSecuritySettings>("SecuritySettings", securitySettings =>
            {
                securitySettings.AllowUserResetPassword = model.AllowUserResetPassword;
                securitySettings.LockedTime = model.LockedTime;
                securitySettings.PasswordPolicy = model.PasswordPolicy;
                // Negative values clamp to 0 and null becomes 0: a value of -5 stores 0. For the
                // remember-login lifetime, values below 1 clamp to 1 and null becomes 30: a value
                // of 0 stores 1.
                securitySettings.DefaultCookieLifetime = model.DefaultCookieLifetime.HasValue ? Math.Max(model.DefaultCookieLifetime.Value, 0) : 0;
                securitySettings.CookieLifetimeForRememberLogin = model.CookieLifetimeForRememberLogin.HasValue ? Math.Max(model.CookieLifetimeForRememberLogin.Value, 1) : 30;
            });
        }

        public async Task UpdateGlobalTenantSettingAsync(bool show)
        {
            await UpdateSystemConfigSettingGroupAsync<SystemConfigPreferences>("Preferences", preferences => preferences.ShowGlobalTenant = show);
        }

        /// <summary>
        /// Uses the same lookup pattern as the SystemConfig groups, but with the fixed
        /// "EmailSetting"/"SMTPSettings" keys.
        /// </summary>
        public async Task<EmailSettingSMTPSettings> GetEmailSettingsAsync()
        {
            var m = await DbContext.TenantSettings.AsNoTracking().FirstOrDefaultAsync(ts =>
                ts.PluginKey == "EmailSetting"
                && ts.SettingsGroupKey == "SMTPSettings"
                && ts.TenantId == null);

            return m?.SettingsText != null ? JsonSerializer.DeserializeObject<EmailSettingSMTPSettings>(m.SettingsText) : null;
        }

        /// <summary>
        /// An upsert: a missing row is added with a null tenant id instead of raising
        /// RecordNotFoundException. Both branches only stage changes, and the single
        /// SaveChangesAsync at the end commits them.
        /// </summary>
        public async Task AddOrUpdateEmailSettingsAsync(EmailSettingSMTPSettings model)
        {
            var s = DbContext.TenantSettings.FirstOrDefault(ts => ts.TenantId == null && ts.PluginKey == "EmailSetting" && ts.SettingsGroupKey == "SMTPSettings");
            if (s == null)
            {
                var m = new TenantSettingModel(null, "EmailSetting", "SMTPSettings", JsonSerializer.SerializeObject(model));
                await DbContext.TenantSettings.AddAsync(m);
            }
            else
            {
                s.SettingsText = JsonSerializer.SerializeObject(model);
                DbContext.TenantSettings.Update(s);
            }
            // Tokens are handled only for the Google API sender type when a token string is
            // present. They go to the data store before the database save, so they stay stored
            // even if that save later fails.
            if (model.EmailSenderType == EmailSenderType.GoogleAPI && !string.IsNullOrEmpty(model.GoogleTokens))
            {
                // GoogleTokens must be a JSON object mapping a key to a token response, and only
                // the first enumerated key is stored. For example, {"acct":{...}} is stored under
                // "acct". An empty object makes First throw before anything is saved.
                var keyTokens = JsonSerializer.DeserializeObject<Dictionary<string, TokenResponse>>(model.GoogleTokens);
                var key = keyTokens.Keys.First();
                await _dataStore.StoreAsync(key, keyTokens[key]);
            }
            await DbContext.SaveChangesAsync();
        }
        #endregion

        #endregion
    }
}
