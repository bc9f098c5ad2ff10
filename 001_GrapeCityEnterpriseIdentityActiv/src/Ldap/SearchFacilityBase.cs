/*
 * Base for the directory-specific search logic that LdapProvider delegates to. It builds user
 * filters, picks attributes, turns result entries into user and group objects and chooses a group
 * search strategy. Subclasses supply the schema-specific parts. This base holds the settings and
 * shared helpers for filter escaping, domain-prefixed names and attribute merging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider.SearchStrategy;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap
{
    internal abstract class SearchFacilityBase
    {
        private static readonly char[] CharsToEscape = new[] { '(', ')', '*', '\\', '/', ',' };

        private readonly Provider.LdapSettings _settings;

        public abstract void Initialize(LdapProvider provider);

        public abstract string BuildUserFilter(string username);

        public abstract string UserGroupFilter { get; }

        public abstract string AllGroupFilter { get; }

        public abstract string[] Attributes { get; }

        public abstract bool IsGroupEntry(SearchResultEntry entry);

        public abstract UserInfo MakeUserInfo(SearchResultEntry entry, IEnumerable<string> attributes);

        public abstract GroupInfo MakeGroupInfo(SearchResultEntry entry);

        public virtual IEnumerable<string> BuildUserAttributes(IEnumerable<string> attributes)
        {
            // For example, Attributes cn and memberOf, requested mail and CN, and user name
            // attribute sAMAccountName give cn, memberOf, mail, sAMAccountName.
            return Concat(attributes, Settings.UserNameAttribute);
        }

        public abstract IEnumerable<GroupInfo> FilterUserGroups(UserInfo user, IEnumerable<GroupInfo> groups);

        public abstract GroupSearchStrategy GroupSearchStrategy { get; }

        public Provider.LdapSettings Settings
        {
            get { return _settings; }
        }

        protected SearchFacilityBase(Provider.LdapSettings settings)
        {
            _settings = settings;
        }

        protected static string EscapeFilterValue(string value)
        {
            var index = value.IndexOfAny(CharsToEscape);
            if (index == -1)
            {
                return value;
            }

            if (value[index] == '\\')
            {
                return Utils.EscapeFilterValue(value.Substring(index + 1));
            }

            // Every character in the escape set becomes a backslash and two lowercase hex digits,
            // so a*b turns into a\2ab; text before the first such character is copied as is.
            var builder = new StringBuilder(2 * value.Length);

            builder.Append(value.Substring(0, index));

            for (var i = index; i < value.Length; i++)
            {
                index = Array.IndexOf(CharsToEscape, value[i]);
                if (index >= 0)
                {
                    builder.Append('\\');
                    builder.Append(((byte)value[i]).ToString("x2"));
                }
                else
                {
                    builder.Append(value[i]);
                }
            }

            return builder.ToString();
        }

        protected static string EscapeUserName(string username)
        {
            if (!username.Contains(@"\"))
            {
                return username;
            }

            return username.Substring(username.IndexOf(@"\") + 1);
        }

        private IEnumerable<string> Concat(IEnumerable<string> attributeCollection, params string[] attributes)
        {
            // Duplicates are dropped ignoring case and the first spelling wins, since HashSet
            // keeps the element it already holds.
            return
                new HashSet<string>(Attributes.Concat(attributeCollection).Concat(attributes), StringComparer.InvariantCultureIgnoreCase)
                    .ToArray();
        }
    }
}
