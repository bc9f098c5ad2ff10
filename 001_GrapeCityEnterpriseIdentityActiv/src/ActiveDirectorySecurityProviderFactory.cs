/*
 * Builds the Active Directory security provider from configuration items supplied by the caller,
 * and lists the default items a host should offer for editing. CreateAsync first points the shared
 * static Logger at the caller's logger. It then writes the incoming items to the debug log with
 * passwords masked, and creates the LDAP settings and the provider on a thread-pool task. Because
 * Logger is static, this logger stays in use for every later log call in the assembly until
 * another Init.
 */
using Microsoft.Extensions.Logging;

using GrapeCity.Enterprise.Identity.SecurityProvider;
using GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider.ActiveDirectory;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider
{
    /// <summary>
    /// Provides factory methods for creating an instance of <see cref="ADSecurityProvider"/> type.
    /// </summary>
    public sealed class ActiveDirectorySecurityProviderFactory : ISecurityProviderFactory
    {
        /// <summary>
        /// Static defaults returned by SupportedSettings. "Admin User" and "Admin Password" are
        /// marked mandatory, and the rest are optional or carry no restriction.
        /// </summary>
        private static readonly ConfigurationItem[] _settings = new ConfigurationItem[]
        {
            new ConfigurationItem { Name = "Server URL", ValueType = ConfigurationItemValueType.String, Value = "LDAP://HOST:389/DC=DOMAIN,DC=COM" },
            new ConfigurationItem { Name = "Admin User", ValueType = ConfigurationItemValueType.String, Value = "DOMAIN\\UserName", Restriction = ConfigurationItemRestriction.Mandatory },
            new ConfigurationItem { Name = "Admin Password", ValueType = ConfigurationItemValueType.Password, Value = "", Restriction = ConfigurationItemRestriction.Mandatory },
            new ConfigurationItem { Name = "Admin Groups", ValueType = ConfigurationItemValueType.String, Value = "Administrators", Restriction = ConfigurationItemRestriction.Optional },
            new ConfigurationItem { Name = "Use SSL/TLS", ValueType = ConfigurationItemValueType.Boolean, Value = false, Restriction = ConfigurationItemRestriction.Optional },
            new ConfigurationItem { Name = "User Context", ValueType = ConfigurationItemValueType.String, Value = "mail", Restriction = ConfigurationItemRestriction.Optional },
        };

        /// <inheritdoc />
        public string ProviderName => "AD Security Provider";

        /// <inheritdoc />
        public string Description => string.Empty;

        /// <inheritdoc />
        IEnumerable<ConfigurationItem> ISecurityProviderFactory.SupportedSettings => _settings;

        /// <inheritdoc />
        public Task<ISecurityProvider> CreateAsync(IEnumerable<ConfigurationItem>? settings, ILogger? logger)
        {
            // This must come before the debug call below; otherwise the message goes to whatever
            // logger an earlier Init left, or nowhere.
            Logger.Init(logger);

            LogCreateActiveDirectorySecurityProvider(settings!);

            // Settings parsing and provider construction run inside Task.Run, so any exception
            // they throw surfaces when the returned task is awaited, not from CreateAsync itself.
            return Task.Run<ISecurityProvider>(() =>
            {
                ActiveDirectoryLdapSettings ldapSettings = new(settings!);

                return new ADSecurityProvider(ldapSettings, new ActiveDirectorySearchFacility(ldapSettings));
            });
        }

        private void LogCreateActiveDirectorySecurityProvider(IEnumerable<ConfigurationItem>? settings)
        {
            // A null sequence is logged as the literal "null", null items inside it are skipped,
            // and each remaining item becomes one line.
            var args = settings != null ?
                   string.Join(
                       Environment.NewLine,
                       settings.Where(s => s != null).Select(s => FormatString(s))) :
                   "null";
            Logger.Debug($"Create the instance of security provider '{this.ProviderName}' with configurations: {Environment.NewLine} {args}");
        }

        internal static string FormatString(ConfigurationItem item)
        {
            // Password-typed items always print as eight asterisks. Other values use ToString; for
            // example, Name "Use SSL/TLS" with Value false and no DisplayName gives "  Use
            // SSL/TLS: False".
            string value = item.ValueType == ConfigurationItemValueType.Password ?
                "********" :
                item.Value == null ? "null" : item.Value.ToString();
            return "  " + (string.IsNullOrWhiteSpace(item.DisplayName) ? item.Name : item.DisplayName) + ": " + value;
        }
    }
}
