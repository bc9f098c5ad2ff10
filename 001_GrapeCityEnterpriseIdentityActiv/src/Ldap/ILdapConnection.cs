/*
 * Abstracts one LDAP connection: open a host and port, bind as a DN, then run searches.
 */
namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap
{
    internal interface ILdapConnection
    {
        void Connect(string host, int port);
        void Bind(string dn, string password);
        SearchResponse Search(SearchRequest request);
    }
}
