/*
 * Describes one LDAP search: base DN, filter, scope and a case-insensitive set of attributes to
 * return, with a readable dump for logging.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap
{
    internal enum SearchScope
    {
        Base,
        Subtree
    } ;

    internal sealed class SearchRequest
    {
        private readonly HashSet<string> _attributes;

        public SearchRequest(string dn, string filter, SearchScope searchScope, params string[] attributes)
        {
            DistinguishedName = dn;
            Filter = filter;
            SearchScope = searchScope;

            // Attribute names that differ only in case collapse into one; a null array throws
            // ArgumentNullException.
            _attributes = new HashSet<string>(attributes, StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Settable after construction, so a request can be retargeted without rebuilding the
        /// attribute set.
        /// </summary>
        public string DistinguishedName { get; set; }
        public string Filter { get; set; }
        public SearchScope SearchScope { get; set; }

        public ICollection<string> Attributes
        {
            get { return _attributes; }
        }

        /// <summary>
        /// Maps to the LDAP protocol scope codes, 0 for base object and 2 for whole subtree; any
        /// other enum value also maps to subtree.
        /// </summary>
        public int InternalScope
        {
            get
            {
                switch (SearchScope)
                {
                    case SearchScope.Base:
                        return 0;

                    default:
                        return 2;
                }
            }
        }

        public override string ToString()
        {
            // Lists the attributes comma-separated, in set order.
            var attributes = _attributes == null ? "" : string.Join(",", _attributes);
            return
                $"Search request information: {Environment.NewLine}  dn: {DistinguishedName} {Environment.NewLine}  filter: {Filter} {Environment.NewLine}  search scope: {SearchScope.ToString()} {Environment.NewLine}  attributes: {attributes} {Environment.NewLine}";
        }
    }
}
