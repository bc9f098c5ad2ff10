using System.Collections.Generic;
using GrapeCity.Enterprise.Identity.ExternalIdentityProvider.Configuration;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider.ActiveDirectory
{
    /// <summary>
    /// The settings of The Active Directory 
    /// </summary>
    internal sealed class ActiveDirectoryLdapSettings : LdapSettings
    {
        #region Public constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveDirectoryLdapSettings" /> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public ActiveDirectoryLdapSettings(IEnumerable<ConfigurationItem> settings)
            : base(settings)
        {
        }

        #endregion Public constructors
    }
}
