using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap;
using GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider.SearchStrategy;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider.OpenLdap
{
    /// <summary>
    /// The LDAP filter and attribute builder. it used to build ldap commands for adapting to the specified directory server
    /// </summary>
    internal sealed class OpenLdapSearchFacility : SearchFacilityBase
    {
        #region Private fields

        /// <summary>
        /// Matches any objectClass value that starts with "group", such as groupOfNames or
        /// groupOfUniqueNames.
        /// </summary>
        private static readonly string FilterAllGroup = string.Format("({0}=group*)", ObjectClassAttribute);

        private static readonly string FilterUser = string.Format("({0}=person)", ObjectClassAttribute);

        /// <summary>
        /// The format string to get the users groups
        /// </summary>
        /// <remarks>
        /// Group1 member:1.2.840.113556.1.4.1941:="cn=John,ou=users,dc=xxx,dc=com"
        /// </remarks>
        private static readonly string FilterUserGroup = @"(member:1.2.840.113556.1.4.1941:={0})";

        private const string DefaultUserNameAttribute = "cn";

        /// <summary>
        /// The distinguished name attribute.
        /// </summary>
        private const string DistinguishedNameAttribute = "distinguishedName";

        /// <summary>
        /// The user principal name attribute.
        /// UserPrincipalName = UnquotedUserName@RealmName
        /// </summary>
        private const string UserPrincipalNameAttribute = "userPrincipalName";

        /// <summary>
        /// SAM Account Name
        /// SAM 账户名
        /// </summary>
        private const string SAMAccountName = "sAMAccountName";
        /// <summary>
        /// 用于返回对象的 URI。
        /// </summary>
        private const string ObjectCategoryAttribute = "objectCategory";
        /// <summary>
        /// The object class attribute.
        /// </summary>
        private const string ObjectClassAttribute = "objectClass";

        /// <summary>
        /// The member of attribute
        /// </summary>
        private const string MemberOfAttribute = "memberof";

        /// <summary>
        /// is member of attribute
        /// </summary>
        private const string IsMemberOfAttribute = "ismemberof";

        private const string UidAttribute = "uid";

        private const string GroupOfNamesAttribute = "groupOfNames";
        private const string GroupOfUniqueNamesAttribute = "groupOfUniqueNames";

        /// <summary>
        /// Both memberof and ismemberof are requested so that GetMemberOf can read group membership
        /// from either attribute.
        /// </summary>
        private static readonly string[] Attrs = new[]
        {
            ObjectClassAttribute,
            MemberOfAttribute,
            IsMemberOfAttribute
        };

        private LdapProvider _provider;
        private GroupSearchStrategy _groupSearchStrategy;

        #endregion Private fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenLdapSearchFacility"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public OpenLdapSearchFacility(OpenLdapSettings settings)
            : base(settings)
        {
        }

        #endregion Constructors

        #region Private properties

        /// <summary>
        /// Gets the strongly typed settings.
        /// </summary>
        /// <value>The settings.</value>
        private OpenLdapSettings Settings
        {
            get { return (OpenLdapSettings)base.Settings; }
        }

        #endregion Private properties

        #region Public methods

        /// <summary>
        /// Initializes the specified provider.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public override void Initialize(LdapProvider provider)
        {
            // Only the provider is stored here. Unlike Active Directory, no domain SID or schema
            // probe is needed, so this does no directory I/O.
            _provider = provider;
        }

        /// <summary>
        /// Builds the filter of user.
        /// </summary>
        /// <param name="username">The username.</param>
        public override string BuildUserFilter(string username)
        {
            // An empty setting falls back to "cn". The filter also matches uid, so "jdoe" gives
            // (|(cn=jdoe)(uid=jdoe)).
            var attr =
                string.IsNullOrEmpty(Settings.UserNameAttribute) ? DefaultUserNameAttribute : Settings.UserNameAttribute;
            // The escaped value is used twice through {1}, so both alternatives match the same
            // literal text.
            var value = Utils.EscapeFilterValue(username);
            return string.Format(@"(|({0}={1})({2}={1}))", attr, value, UidAttribute);
        }

        /// <summary>
        /// Gets the filter of user groups.
        /// </summary>
        /// <value>The filter of user groups.</value>
        public override string UserGroupFilter
        {
            get { return FilterUserGroup; }
        }

        /// <summary>
        /// Gets the filter of all groups.
        /// </summary>
        /// <value>The filter of all groups.</value>
        public override string AllGroupFilter
        {
            get
            {
                var cls = Settings.UserGroupAttribute;
                // With no configured class, both standard group classes are matched. A configured
                // value replaces them with a single objectClass test.
                return string.IsNullOrEmpty(cls) ? "(|(objectClass=groupOfNames)(objectClass=groupOfUniqueNames))" : string.Format("({0}={1})", ObjectClassAttribute, cls);
            }
        }

        /// <summary>
        /// Gets the attributes needed to return from Ldap server
        /// </summary>
        /// <value>The attributes.</value>
        public override string[] Attributes
        {
            get { return Attrs; }
        }

        /// <summary>
        /// Determines whether The specified entry is group entry.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <returns>
        /// 	<c>true</c> if The specified entry is group entry; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsGroupEntry(SearchResultEntry entry)
        {
            // Entries without objectClass are never treated as groups.
            var objectClass = entry[ObjectClassAttribute];
            if (objectClass == null)
                return false;

            // This is a substring test, so any class containing "group" in any case counts. For
            // example, "groupOfUniqueNames" passes.
            return objectClass.StringValues.Any(x => x.IndexOf("group", StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Makes the user info.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="attributes">The attributes.</param>
        public override UserInfo MakeUserInfo(SearchResultEntry entry, IEnumerable<string> attributes)
        {
            // Every requested attribute gets a key. A missing value becomes "" rather than null,
            // and lookups ignore case. A duplicate name in attributes makes ToDictionary throw.
            var atts = attributes.ToDictionary(x => x,
                                               x => entry.GetString(x) ?? "",
                                               StringComparer.InvariantCultureIgnoreCase);

            var memberOf = GetMemberOf(entry);
            return new UserInfo(entry.DistinguishedName, atts, memberOf);
        }


        /// <summary>
        /// Makes the group info.
        /// </summary>
        /// <param name="entry">The entry.</param>
        public override GroupInfo MakeGroupInfo(SearchResultEntry entry)
        {
            // The group name comes from the provider's configured attribute, so Initialize must
            // run before this is called.
            var name = entry.GetString(_provider.GroupNameAttribute);
            var memberOf = GetMemberOf(entry);
            return new GroupInfo(entry.DistinguishedName, name, memberOf);
        }


        /// <summary>
        /// Filters the user groups.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="groups">The groups.</param>
        public override IEnumerable<GroupInfo> FilterUserGroups(UserInfo user, IEnumerable<GroupInfo> groups)
        {
            // Groups are keyed by DN, ignoring case. Two groups with the same DN make ToDictionary
            // throw.
            var groupByDn = groups.ToDictionary(x => x.Dn, x => x, StringComparer.InvariantCultureIgnoreCase);
            // Only groups reachable from the user's memberOf list are returned, including groups
            // those groups belong to.
            return GetGroupsByDn(groupByDn, user.MemberOf);
        }

        /// <summary>
        /// Gets the group filter.
        /// </summary>
        /// <value>The group filter.</value>
        public override GroupSearchStrategy GroupSearchStrategy
        {
            get
            {
                if (_groupSearchStrategy == null)
                {
                    // Chosen once from settings and cached. Changing the setting later has no
                    // effect on this instance.
                    _groupSearchStrategy = Settings.UseMemberChainRuleSearch ?
                        new ChainRuleSearchStrategy(this) :
                        new AllGroupSearchStrategy(this);
                }
                return _groupSearchStrategy;
            }
        }

        #endregion Public methods

        #region Private methods



        /// <summary>
        /// Walks memberof depth-first. Each matched group is yielded, then its parents. DNs not
        /// among the loaded groups are skipped, so nesting stops at groups outside the search
        /// results.
        /// </summary>
        private static IEnumerable<GroupInfo> GetGroupsByDn(IDictionary<string, GroupInfo> groupByDn, IEnumerable<string> memberof)
        {
            // A null list yields nothing instead of throwing.
            if (memberof == null)
                yield break;

            var visited = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var g in WalkGroupsByDn(groupByDn, memberof, visited))
                yield return g;
        }

        /// <summary>
        /// Depth-first walk that yields each group at most once.
        /// </summary>
        private static IEnumerable<GroupInfo> WalkGroupsByDn(IDictionary<string, GroupInfo> groupByDn, IEnumerable<string> memberof, HashSet<string> visited)
        {
            if (memberof == null)
                yield break;

            foreach (var dn in memberof)
            {
                GroupInfo group;
                if (!groupByDn.TryGetValue(dn, out group) || !visited.Add(group.Dn))
                    continue;

                yield return group;

                foreach (var g in WalkGroupsByDn(groupByDn, group.MemberOf, visited))
                    yield return g;
            }
        }

        /// <summary>
        /// Matching is by substring, so both "memberof" and "ismemberof" are gathered, and their
        /// values are concatenated in attribute order.
        /// </summary>
        private static string[] GetMemberOf(SearchResultEntry entry)
        {
            const StringComparison c = StringComparison.OrdinalIgnoreCase;
            return entry.Attributes.Where(x => x.Name.IndexOf(MemberOfAttribute, c) >= 0).SelectMany(x => x.StringValues).ToArray();
        }

        #endregion Private methods
    }
}
