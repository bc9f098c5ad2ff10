/*
 * Runs an LDAP search on a Novell connection and copies the streamed results into this project's
 * SearchResponse, SearchResultEntry and DirectoryAttribute objects. Search sets the search
 * constraints and starts the query, then ConvertToResponse reads every result before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Novell.Directory.Ldap;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap
{
    internal static class LdapConnectionExtensions
    {
        /// <summary>
        /// Searches the specified connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="request">The request.</param>
        public static SearchResponse Search(this LdapConnection connection, SearchRequest request)
        {
            // Referrals are followed and aliases are always dereferenced, so entries reached
            // through either are returned as well.
            var constraints = new LdapSearchConstraints()
            {
                ReferralFollowing = true,
                Dereference = (int)AliasDereferencingOption.Always
            };

            try
            {
                var r = connection.Search(request.DistinguishedName, request.InternalScope,
                                        request.Filter, request.Attributes.ToArray(), false, constraints);

                return ConvertToResponse(r);
            }
            catch (Exception e)
            {
                // Any exception, including one raised while results are converted, is logged
                // together with the request text and turned into a null result, so callers must
                // check for null.
                var msg = string.Format("Search user information failed. {0} {1}", Environment.NewLine, request);
                Logger.Exception(e, msg);
                return null;
            }

        }


        private static SearchResponse ConvertToResponse(LdapSearchResults lsc)
        {
            var items = new List<SearchResultEntry>();
            while (lsc.HasMore())
            {
                LdapEntry entry;
                try
                {
                    entry = lsc.Next();
                }
                catch
                {
                    // If Next throws, that single entry is dropped and the loop asks HasMore
                    // again, so one bad result does not fail the whole search.
                    continue;
                }

                var attributes = new List<DirectoryAttribute>();
                var enumerator = entry.getAttributeSet().GetEnumerator();
                while (enumerator.MoveNext())
                {
                    // Both the byte and string value arrays are kept, so binary attributes such as
                    // objectSid can still be read through Values.
                    var attr = enumerator.Current as LdapAttribute;
                    if (attr != null)
                        attributes.Add(new DirectoryAttribute(attr.Name, attr.ByteValueArray, attr.StringValueArray));
                }

                items.Add(new SearchResultEntry(entry.DN, attributes));
            }

            return new SearchResponse(items);
        }
    }
}
