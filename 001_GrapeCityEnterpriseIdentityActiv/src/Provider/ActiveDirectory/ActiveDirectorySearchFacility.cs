using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap;
using GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider.SearchStrategy;
using Novell.Directory.Ldap;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider.ActiveDirectory
{
    /// <summary>
    /// The LDAP filter and attribute builder. it used to build ldap commands for adapting to the specified directory server
    /// </summary>
    internal sealed class ActiveDirectorySearchFacility : SearchFacilityBase
    {
        /// <summary>
        /// {0} is the domain DN. IsMemberChainRuleSearchSupported reads objectVersion from this
        /// entry.
        /// </summary>
        private static readonly string SchemaCatalog = @"CN=Schema,CN=Configuration,{0}";

        private static readonly string FilterAnyObjectClass = @"(objectclass=*)";

        /// <summary>
        /// The format string to get the object of type "group" in the directory
        /// </summary>
        private static readonly string FilterAllGroup =
            string.Format("({0}=group)", ObjectCategoryAttribute);

        /// <summary>
        /// The format string to get the groups the specified user belongs to
        /// </summary>
        /// <remarks>
        /// Use the LDAP_MATCHING_RULE_IN_CHAIN feature to get groups
        /// {0} Groups=>
        ///  Primary
        ///      - PrimaryGroupId + DomainSid == Group1.ObjectSid
        ///  MemberOf
        ///      - Group1.ObjectSid
        ///      - member:1.2.840.113556.1.4.1941:="cn=John,ou=users,dc=xxx,dc=com"
        /// </remarks>
        private static readonly string FilterUserGroup =
            @"(|(objectSid={0})(member:1.2.840.113556.1.4.1941:={1}))";

        private static readonly string FilterUser = string.Format("({0}=person)", ObjectCategoryAttribute);

        /// <summary>
        /// The domain object filter.
        /// </summary>
        private static readonly string FilterDomain = string.Format("({0}=domain)", ObjectCategoryAttribute);


        /// <summary>
        /// The distinguished name attribute.
        /// </summary>
        private const string DistinguishedNameAttribute = "distinguishedName";

        /// <summary>
        /// The display name attribute.
        /// </summary>
        private const string DisplayNameAttribute = "displayName";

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
        /// The object sid attribute. <remarks>(binary)</remarks>
        /// </summary>
        private const string ObjectSidAttribute = "objectsid";

        /// <summary>
        /// The member of attribute
        /// </summary>
        private const string MemberOfAttribute = "memberof";

        /// <summary>
        /// The primary group id attribute. <remarks>(binary)</remarks>
        /// </summary>
        internal const string PrimaryGroupIdAttribute = "primarygroupid";

        /// <summary>
        /// The schema object version attribute.
        /// </summary>
        private const string ObjectVersionAttribute = "objectVersion";

        /// <summary>
        /// objectSid and primarygroupid are needed to work out the primary group, and
        /// objectCategory is needed for IsGroupEntry.
        /// </summary>
        private static readonly string[] Attrs = new[]
        {
            ObjectCategoryAttribute,
            ObjectSidAttribute,
            MemberOfAttribute,
            PrimaryGroupIdAttribute
        };

        private LdapProvider _provider;
        private byte[] _domainSid;
        private bool _isMemberChainRuleSearchSupported;
        private GroupSearchStrategy _groupSearchStrategy;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveDirectorySearchFacility"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public ActiveDirectorySearchFacility(ActiveDirectoryLdapSettings settings)
            : base(settings)
        {
        }



        /// <summary>
        /// Initializes the specified provider.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public override void Initialize(LdapProvider provider)
        {
            // This runs two directory searches, so the domain SID and the chain-rule support flag
            // are fixed for this instance once it is initialized.
            _provider = provider;
            _domainSid = GetDomainSid(provider);
            _isMemberChainRuleSearchSupported = IsMemberChainRuleSearchSupported(provider);
        }

        /// <summary>
        /// Builds the filter of user.
        /// </summary>
        /// <param name="username">The username.</param>
        public override string BuildUserFilter(string username)
        {
            // The raw username decides whether to match by DN, and the escaped value goes into the
            // filter.
            var val = Utils.EscapeFilterValue(username);
            // A string that parses as a DN is looked up by distinguishedName. Anything else is
            // matched against displayName, userPrincipalName or sAMAccountName, always limited to
            // person objects.
            return LdapDN.isValid(username) ?
                        string.Format("(&{0}({1}={2}))", FilterUser, DistinguishedNameAttribute, val) :
                        string.Format("(&{0}(|({1}={2})({3}={2})({4}={2})))", FilterUser, DisplayNameAttribute,
                                      val, UserPrincipalNameAttribute, SAMAccountName);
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
            get { return FilterAllGroup; }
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
            //对象类别
            const string attr = ObjectCategoryAttribute;
            // A missing or empty objectCategory means the entry is not treated as a group.
            var objectCategory = entry.GetString(attr);
            if (string.IsNullOrEmpty(objectCategory))
                return false;

            // Compared ignoring case. An objectCategory DN whose first component is CN=Group
            // counts.
            return string.Equals(objectCategory, "group", StringComparison.OrdinalIgnoreCase) ||
                   objectCategory.StartsWith("CN=Group,", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Makes the user info.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="attributes">The attributes.</param>
        public override UserInfo MakeUserInfo(SearchResultEntry entry, IEnumerable<string> attributes)
        {
            var atts = attributes.ToDictionary(x => x,
                                               x => entry.GetString(x) ?? "",
                                               StringComparer.InvariantCultureIgnoreCase);

            // The primary group is not in memberOf, so its SID is built from primarygroupid and
            // the domain SID.
            var groupSid = GetGroupSid(entry.GetString(PrimaryGroupIdAttribute));
            var memberOf = GetMemberOf(entry);
            return new UserInfo(entry.DistinguishedName, atts, memberOf, groupSid);
        }


        /// <summary>
        /// Makes the group info.
        /// </summary>
        /// <param name="entry">The entry.</param>
        public override GroupInfo MakeGroupInfo(SearchResultEntry entry)
        {
            var name = entry.GetString(_provider.GroupNameAttribute);
            var sid = GetSid(entry);
            var memberOf = GetMemberOf(entry);
            return new GroupInfo(entry.DistinguishedName, name, memberOf, sid);
        }


        /// <summary>
        /// Filters the user groups.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="groups">The groups.</param>
        public override IEnumerable<GroupInfo> FilterUserGroups(UserInfo user, IEnumerable<GroupInfo> groups)
        {
            // Groups are keyed by DN, ignoring case. Duplicate DNs make ToDictionary throw.
            var groupByDn = groups.ToDictionary(x => x.Dn, x => x, StringComparer.InvariantCultureIgnoreCase);
            foreach (var group in GetGroupsByDn(groupByDn, user.MemberOf))
                yield return group;

            // Groups from memberOf are yielded first, and the primary group and its parents come
            // after. A group may be yielded more than once.
            if (user.PrimaryGroupSid == null)
                yield break;

            // The primary group is matched by comparing SID bytes, since it has no DN link to the
            // user.
            var group2 = groups.FirstOrDefault(x => AreEqual(x.Sid, user.PrimaryGroupSid));
            if (group2 == null)
                yield break;

            yield return group2;
            foreach (var g in GetGroupsByDn(groupByDn, group2.MemberOf))
                yield return g;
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
                    // Chain-rule search is used only if the schema probe in Initialize succeeded.
                    // Before Initialize, the flag is false, so the all-groups strategy would be
                    // cached.
                    _groupSearchStrategy = !_isMemberChainRuleSearchSupported ?
                        new AllGroupSearchStrategy(this) :
                        new ActiveDirectoryChainRuleSearchStrategy(this);
                }

                return _groupSearchStrategy;

            }
        }

        #region Private methods

        /// <summary>
        /// Depth-first walk. Each known group is yielded, then its parents. Unknown DNs are
        /// skipped.
        /// </summary>
        private static IEnumerable<GroupInfo> GetGroupsByDn(IDictionary<string, GroupInfo> groupByDn, IEnumerable<string> memberof)
        {
            return GetGroupsByDn(groupByDn, memberof, new HashSet<string>(StringComparer.InvariantCultureIgnoreCase));
        }

        private static IEnumerable<GroupInfo> GetGroupsByDn(IDictionary<string, GroupInfo> groupByDn, IEnumerable<string> memberof, HashSet<string> visited)
        {
            if (memberof == null)
                yield break;

            foreach (var dn in memberof)
            {
                GroupInfo group;
                if (!groupByDn.TryGetValue(dn, out group) || !visited.Add(dn))
                    continue;

                yield return group;

                foreach (var g in GetGroupsByDn(groupByDn, group.MemberOf, visited))
                    yield return g;
            }
        }

        /// <summary>
        /// Reads objectSid from domain objects under the domain DN. Returns the first non-null SID,
        /// or null when the search fails or finds nothing.
        /// </summary>
        private static byte[] GetDomainSid(LdapProvider provider)
        {
            var request = new SearchRequest(
                provider.DomainDn,
                FilterDomain,
                SearchScope.Subtree,
                new[] { ObjectSidAttribute }
                );
            var response = provider.Search(request);
            if (response == null || response.Entries.Count == 0)
                return null;

            return response.Entries.Select(GetSid).FirstOrDefault(x => x != null);
        }

        /// <summary>
        /// Reads objectVersion from the schema entry. Any unexpected shape, whether not exactly one
        /// entry, one value or an integer, yields false, and only values above 31 return true.
        /// </summary>
        private static bool IsMemberChainRuleSearchSupported(LdapProvider provider)
        {
            var request =
                new SearchRequest(string.Format(SchemaCatalog, provider.DomainDn),
                                  FilterAnyObjectClass, SearchScope.Base,
                                  new[] { ObjectVersionAttribute }
                    );
            var response = provider.Search(request);
            if (response == null || response.Entries.Count != 1)
                return false;

            var attr = response.Entries[0].Attributes.FirstOrDefault();
            if (attr == null || attr.Count != 1)
                return false;

            var str = attr.StringValues[0];
            if (str == null)
                return false;

            int v;
            if (!int.TryParse(str, out v))
                return false;

            return v > 31;
        }

        /// <summary>
        /// Returns null when the id is missing or not an integer, or when the domain SID is
        /// unavailable. MakeUserInfo then passes no primary group SID.
        /// </summary>
        private byte[] GetGroupSid(string primaryGroupId)
        {
            if (string.IsNullOrEmpty(primaryGroupId))
                return null;

            int id;
            if (!int.TryParse(primaryGroupId, out id))
                return null;

            // The CLR allows a byte[] and sbyte[] to be reinterpreted through object, so no bytes
            // are copied. A null _domainSid gives null here.
            var domainSid = (object)_domainSid as sbyte[];
            if (domainSid == null)
                return null;

            // The relative id is appended little-endian. For example, 513 (0x201) becomes 01 02 00
            // 00.
            var rid = new[] { (sbyte)(id & 0xff), (sbyte)((id >> 8) & 0xff), (sbyte)((id >> 16) & 0xff), (sbyte)((id >> 24) & 0xff) };
            var sid = domainSid.Concat(rid).ToArray();

            // Byte 1 of a binary SID is its sub-authority count, which must grow by one for the
            // appended relative id.
            sid[1]++;

            return (object)sid as byte[];
        }

        /// <summary>
        /// Returns the first raw value reinterpreted as byte[], or null when the attribute is
        /// absent or empty.
        /// </summary>
        private static byte[] GetSid(SearchResultEntry entry)
        {
            var attr = entry[ObjectSidAttribute];
            return attr != null && attr.Count > 0 ? (object)attr.Values[0] as byte[] : null;
        }

        /// <summary>
        /// Exact name match ignoring case, unlike the substring match used for OpenLDAP.
        /// </summary>
        private static string[] GetMemberOf(SearchResultEntry entry)
        {
            return
                entry.Attributes.Where(x => string.Compare(x.Name, MemberOfAttribute, StringComparison.OrdinalIgnoreCase) == 0).SelectMany(x => x.StringValues)
                     .ToArray();
        }

        /// <summary>
        /// Two nulls count as equal, and one null never equals an array. Otherwise the arrays are
        /// compared byte by byte, with the length checked first.
        /// </summary>
        private static bool AreEqual(byte[] x, byte[] y)
        {
            if (x == null)
                return y == null;

            if (y == null)
                return false;

            if (x.Length != y.Length)
                return false;

            for (var i = 0; i < x.Length; i++)
            {
                if (x[i] != y[i])
                    return false;
            }

            return true;
        }
        #endregion Private methods


    }
}
