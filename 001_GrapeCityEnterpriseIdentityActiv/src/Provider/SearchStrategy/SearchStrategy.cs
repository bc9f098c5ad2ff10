using System;
using System.Linq;
using GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Provider.SearchStrategy
{
    /// <summary>
    /// Base for group-search strategies. It holds the facility that supplies the directory-specific
    /// attributes every request must return.
    /// </summary>
    internal abstract class SearchStrategy
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchStrategy"/> class.
        /// </summary>
        /// <param name="searchFacility">The search facility.</param>
        /// <exception cref="ArgumentNullException">searchFacility</exception>
        protected SearchStrategy(SearchFacilityBase searchFacility)
        {
            // Fail at construction so that CreateRequest and derived strategies can use the
            // facility without null checks.
            if (searchFacility == null)
                throw new ArgumentNullException("searchFacility");

            _searchFacility = searchFacility;
        }

        /// <summary>
        /// Gets the search facility.
        /// </summary>
        /// <value>The search facility.</value>
        protected SearchFacilityBase SearchFacility
        {
            get { return _searchFacility; }
        }

        /// <summary>
        /// Creates the request.
        /// </summary>
        /// <param name="baseDn">The base dn.</param>
        /// <param name="attributes">The attributes.</param>
        protected SearchRequest CreateRequest(string baseDn, params string[] attributes)
        {
            // Requests have a null filter and search the whole subtree under baseDn. The
            // facility's attributes come first, then the caller's extras, with duplicates kept.
            // For example, Attrs plus "cn" gives four names for OpenLDAP.
            return new SearchRequest(
                baseDn,
                null,
                SearchScope.Subtree,
                _searchFacility.Attributes.Concat(attributes).ToArray()
                );
        }

        private readonly SearchFacilityBase _searchFacility;
    }
}
