/*
 * Defines a disposable provider that connects and binds to a directory host, then looks up a
 * user's data.
 */
using System;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap
{
    internal interface ILdapProvider : IDisposable
    {
        void Initialize(string host, string username, string password);
        UserData GetUserData(string username, string password, bool validatePassword, params string[] attributes);
    }
}
