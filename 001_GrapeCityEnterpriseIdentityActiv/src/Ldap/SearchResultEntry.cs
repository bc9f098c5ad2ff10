/*
 * Represents one LDAP result entry: its DN and its attributes, looked up by name ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider.Ldap
{
    internal sealed class SearchResultEntry
    {
        private readonly IDictionary<string, DirectoryAttribute> _attributes;

        public SearchResultEntry(string dn, IEnumerable<DirectoryAttribute> attributes)
        {
            DistinguishedName = dn;
            // Two attributes whose names differ only in case make ToDictionary throw.
            _attributes = attributes.ToDictionary(x => x.Name, x => x, StringComparer.InvariantCultureIgnoreCase);
        }

        public string DistinguishedName { get; set; }

        public IEnumerable<DirectoryAttribute> Attributes
        {
            get { return _attributes.Values; }
        }

        public DirectoryAttribute this[string name]
        {
            get
            {
                DirectoryAttribute attribute;

                // A missing attribute gives null rather than throwing.
                return _attributes.TryGetValue(name, out attribute) ? attribute : null;
            }
        }

        public string GetString(string name)
        {
            var attribute = this[name];
            if (attribute == null || attribute.Count == 0)
            {
                return null;
            }

            // Returns the first value that is not empty or whitespace, or null if the attribute is
            // absent, has no values or has only blank ones.
            return attribute.StringValues.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));
        }
    }
}
