/*
 * Carries a found user's DN, attribute values, group memberships and optional primary group SID
 * between the search facility and LdapProvider.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap
{
    internal sealed class UserInfo
    {
        public readonly string Dn;
        public readonly string[] MemberOf;
        public readonly byte[]? PrimaryGroupSid;

        public readonly IDictionary<string, string> Properties;

        public UserInfo(string dn, IDictionary<string, string> properties, string[] memberOf)
        {
            // An empty DN also throws ArgumentNullException, since the DN is needed for password
            // binding.
            if (string.IsNullOrEmpty(dn))
            {
                throw new ArgumentNullException("dn");
            }

            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            Dn = dn;
            Properties = properties;
            // A null group list becomes an empty array.
            MemberOf = memberOf ?? new string[0];
        }

        public UserInfo(string dn, IDictionary<string, string> properties, string[] memberOf, byte[]? primaryGroupSid)
            : this(dn, properties, memberOf)
        {
            // Only this constructor sets the SID; the shorter one leaves it null.
            PrimaryGroupSid = primaryGroupSid;
        }
    }
}
