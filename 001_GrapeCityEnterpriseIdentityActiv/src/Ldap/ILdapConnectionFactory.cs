/*
 * Creates fresh LDAP connections, choosing SSL or plain per call.
 */
namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap
{
    internal interface ILdapConnectionFactory
    {
        ILdapConnection Create(bool useSSL);
    }
}
