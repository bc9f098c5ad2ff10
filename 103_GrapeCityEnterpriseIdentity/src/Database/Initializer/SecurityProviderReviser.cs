/*
 * Upgrades the stored AD and OpenLDAP security provider records. It adds an optional boolean "Use
 * SSL/TLS" setting, defaulting to false, to each provider that lacks one. Providers are matched by
 * their upper-cased name and the setting by a case-insensitive name check, so a rerun adds nothing
 * once the setting exists. Changes are saved with a single SaveChanges call, and only when at
 * least one provider changed. Any exception is written to the console and swallowed, so the
 * initializer's loop moves on to the next reviser.
 */
using System;
using System.Linq;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;
namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class SecurityProviderReviser : IStorageReviser
    {
        private readonly ISDbContext _dbContext;

        private const string ADSecurityProviderName = "AD SECURITY PROVIDER";
        private const string LDAPSecurityProviderName = "OPEN LDAP SECURITY PROVIDER";

        private const string ConfigUseSSLName = "Use SSL/TLS";
        private const bool ConfigUseSSLDefaultValue = false;

        public SecurityProviderReviser(ISDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public void Revise()
        {
            try
            {
                var hasUpdate = false;

                // The stored name is upper-cased before the comparison, so any casing of "AD
                // Security Provider" matches. Only the first matching record is revised.
                var adProvider = _dbContext.SecurityProviders.FirstOrDefault(sp => sp.ProviderName.ToUpper() == ADSecurityProviderName);

                if (adProvider is not null)
                {
                    var settings = adProvider.Settings;

                    if (!settings.Any(s => string.Equals(s.Name, ConfigUseSSLName, StringComparison.OrdinalIgnoreCase)))
                    {
                        settings.Add(new ConfigurationItem
                        {
                            Name = ConfigUseSSLName,

                            ValueType = ConfigurationItemValueType.Boolean,

                            Value = ConfigUseSSLDefaultValue,

                            Restriction = ConfigurationItemRestriction.Optional
                        });

                        // Update marks the entity as modified, so the following SaveChanges writes
                        // the settings that now include the new item.
                        adProvider.Settings = settings;

                        _dbContext.SecurityProviders.Update(adProvider);

                        hasUpdate = true;
                    }
                }

                // The OpenLDAP provider goes through the same steps as AD, and both blocks set the
                // shared hasUpdate flag.
                var ldapProvider = _dbContext.SecurityProviders.FirstOrDefault(sp => sp.ProviderName.ToUpper() == LDAPSecurityProviderName);

                if (ldapProvider is not null)
                {
                    var settings = ldapProvider.Settings;

                    if (!settings.Any(s => string.Equals(s.Name, ConfigUseSSLName, StringComparison.OrdinalIgnoreCase)))
                    {
                        settings.Add(new ConfigurationItem
                        {
                            Name = ConfigUseSSLName,

                            ValueType = ConfigurationItemValueType.Boolean,

                            Value = ConfigUseSSLDefaultValue,

                            Restriction = ConfigurationItemRestriction.Optional
                        });

                        ldapProvider.Settings = settings;

                        _dbContext.SecurityProviders.Update(ldapProvider);

                        hasUpdate = true;
                    }
                }

                // No database write happens when both providers are missing or already have the
                // setting.
                if (hasUpdate)
                {
                    _dbContext.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                // Only the message reaches the console; the stack trace is lost and the caller
                // continues as if the revision succeeded.
                Console.WriteLine("Revise security provider configurations failed with error: " + ex.Message);
            }
        }
    }
}
