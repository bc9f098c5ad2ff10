/*
 * Open LDAP settings that add one flag, whether group search uses the member chain rule, read
 * lazily from configuration.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider.OpenLdap
{
    /// <summary>
    /// The settings of The Open LDAP directory
    /// </summary>
    internal sealed class OpenLdapSettings : LdapSettings
    {
        internal const string PropertyUseChainRuleSearch = @"Use member chain rule group search";
        #region Public constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenLdapSettings" /> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public OpenLdapSettings(IEnumerable<ConfigurationItem> settings)
            : base(settings)
        {
        }

        #endregion Public constructors




        public bool UseMemberChainRuleSearch
        {
            get
            {
                if (!_useMemberChainRuleSearch.HasValue)
                {
                    // A missing setting falls back to "False".
                    var val = GetSetting(PropertyUseChainRuleSearch, "False");
                    bool v;
                    // If parsing fails, v stays false, so unparseable text such as "yes" means the
                    // feature is off.
                    bool.TryParse(val, out v);
                    _useMemberChainRuleSearch = v;
                }

                return _useMemberChainRuleSearch.Value;
            }
        }

        /// <summary>
        /// Null means the setting has not been read yet; after the first read the parsed value is
        /// cached for this instance.
        /// </summary>
        private bool? _useMemberChainRuleSearch;
    }
}
