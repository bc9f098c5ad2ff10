using GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider.ActiveDirectory
{
    /// <summary>
    /// The Active Directory Security Provider
    /// </summary>
    internal sealed class ADSecurityProvider : LdapSecurityProviderBase
    {
        /// <summary>
        /// The name of The Active Directory Security Provider
        /// </summary>
        public const string ADSecurityProviderName = "AD Security Provider";

        /// <summary>
        /// Gets the name of the security provider.
        /// </summary>
        /// <value>The name of the security provider.</value>
        public override string ProviderName
        {
            // This name is what the hosting product sees for this provider.
            get { return ADSecurityProviderName; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ADSecurityProvider" /> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="facility">The facility.</param>
        public ADSecurityProvider(LdapSettings settings, SearchFacilityBase facility)
            : base(settings, facility)
        {
        }
        

        /// <summary>
        /// Initializes a new instance of the <see cref="ADSecurityProvider" /> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="ldapProvider">The ldap provider.</param>
        public ADSecurityProvider(LdapSettings settings, ILdapProvider ldapProvider)
            : base(settings, ldapProvider)
        {
        }
    }
}
