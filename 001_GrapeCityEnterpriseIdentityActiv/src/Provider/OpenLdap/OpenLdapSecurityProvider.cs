using GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider.OpenLdap
{
    /// <summary>
    /// The Open LDAP Security Provider
    /// </summary>
    internal sealed class OpenLdapSecurityProvider : LdapSecurityProviderBase
    {
        /// <summary>
        /// The name of The Open Ldap Security Provider
        /// </summary>
        public const string OpenLdapSecurityProviderName = "Open LDAP Security Provider";


        /// <summary>
        /// Gets the name of the security provider.
        /// </summary>
        /// <value>The name of the security provider.</value>
        public override string ProviderName
        {
            // This name is what the hosting product sees for this provider.
            get { return OpenLdapSecurityProviderName; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenLdapSecurityProvider" /> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="facility">The facility.</param>
        public OpenLdapSecurityProvider(OpenLdapSettings settings, SearchFacilityBase facility)
            : base(settings, facility)
        {
        }
        


        /// <summary>
        /// Initializes a new instance of the <see cref="OpenLdapSecurityProvider" /> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="ldapProvider">The ldap provider.</param>
        public OpenLdapSecurityProvider(OpenLdapSettings settings, ILdapProvider ldapProvider)
            : base(settings, ldapProvider)
        {
        }
    }
}
