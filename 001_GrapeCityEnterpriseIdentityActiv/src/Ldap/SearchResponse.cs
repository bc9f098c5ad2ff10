/*
 * Holds the entries returned by one LDAP search.
 */
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap
{
    internal sealed class SearchResponse
    {
        private readonly IList<SearchResultEntry> _entries;

        public SearchResponse(IEnumerable<SearchResultEntry> entries)
        {
            // Entries are copied into a new list, so later changes to the source sequence do not
            // affect the response; null input throws.
            _entries = new List<SearchResultEntry>(entries);
        }

        /// <summary>
        /// Contains result entries
        /// </summary>
        public IList<SearchResultEntry> Entries
        {
            get { return _entries; }
        }
    }
}
