namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap
{
    /// <summary>
    /// Immutable snapshot of a group entry. MemberOf is never null, and Sid stays null for the
    /// three-argument constructor.
    /// </summary>
    internal sealed class GroupInfo
    {
        public readonly string Dn;

        public readonly string Name;

        public readonly string[] MemberOf;
        public readonly byte[] Sid;
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupInfo" /> class.
        /// </summary>
        /// <param name="dn">The dn.</param>
        /// <param name="name">The name.</param>
        /// <param name="memberOf">The member of.</param>
        public GroupInfo(string dn, string name, string[] memberOf)
        {
            Dn = dn;
            Name = name;
            // Normalised so that walks over MemberOf need no null check.
            MemberOf = memberOf ?? new string[0];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupInfo" /> class.
        /// </summary>
        /// <param name="dn">The dn.</param>
        /// <param name="name">The name.</param>
        /// <param name="memberOf">The member of.</param>
        /// <param name="sid">The SID.</param>
        public GroupInfo(string dn, string name, string[] memberOf, byte[] sid)
            : this(dn, name, memberOf)
        {
            Sid = sid;
        }
    }
}
