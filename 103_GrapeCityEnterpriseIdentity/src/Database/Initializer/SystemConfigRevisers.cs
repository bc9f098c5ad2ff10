using System.Linq;
using GrapeCity.Enterprise.Identity.Database.Models;
using Newtonsoft.Json;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    /// <summary>
    /// Security settings stored before the cookie lifetimes existed get the default lifetimes.
    /// </summary>
    public class CookieLifetimeReviser : IStorageReviser
    {
        private readonly ISDbContext _dbContext;

        public CookieLifetimeReviser(ISDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public void Revise()
        {
            var setting = _dbContext.TenantSettings.FirstOrDefault(ts =>
                ts.TenantId == null
                && ts.PluginKey == SystemConfigConsts.PluginKeySystemConfig
                && ts.SettingsGroupKey == SystemConfigConsts.SettingsGroupKeySecuritySettings);
            var settings = setting?.SettingsText == null ? null : JsonConvert.DeserializeObject<SystemConfigSecuritySettings>(setting.SettingsText);
            if (settings == null || (settings.DefaultCookieLifetime.HasValue && settings.CookieLifetimeForRememberLogin.HasValue))
            {
                return;
            }

            settings.DefaultCookieLifetime ??= SystemConfigConsts.DefaultCookieLifetime;
            settings.CookieLifetimeForRememberLogin ??= SystemConfigConsts.DefaultCookieLifetimeForRememberLogin;
            setting.SettingsText = JsonConvert.SerializeObject(settings);
            _dbContext.SaveChanges();
        }
    }

    /// <summary>
    /// Once, in the CN region: a company name still at the old default becomes the product name.
    /// </summary>
    public class CNProductSettingsReviser : IStorageReviser
    {
        private readonly ISDbContext _dbContext;

        public CNProductSettingsReviser(ISDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public void Revise()
        {
            if (_dbContext.TenantSettings.Any(ts => ts.TenantId == null
                                                    && ts.PluginKey == SystemConfigConsts.PluginKeySystemConfig
                                                    && ts.SettingsGroupKey == SystemConfigConsts.SettingsGroupKeyCnProductSettingsRevised))
            {
                return;
            }

            var setting = _dbContext.TenantSettings.FirstOrDefault(ts =>
                ts.TenantId == null
                && ts.PluginKey == SystemConfigConsts.PluginKeySystemConfig
                && ts.SettingsGroupKey == SystemConfigConsts.SettingsGroupKeyPreferences);
            var preferences = setting?.SettingsText == null ? null : JsonConvert.DeserializeObject<SystemConfigPreferences>(setting.SettingsText);
            if (preferences != null && preferences.CompanyName == SystemConfigConsts.OldDefaultCompanyName)
            {
                preferences.CompanyName = SystemConfigConsts.GetDefaultCompanyName();
                setting.SettingsText = JsonConvert.SerializeObject(preferences);
            }

            _dbContext.TenantSettings.Add(new TenantSettingModel(null, SystemConfigConsts.PluginKeySystemConfig,
                SystemConfigConsts.SettingsGroupKeyCnProductSettingsRevised, "true"));
            _dbContext.SaveChanges();
        }
    }
}
