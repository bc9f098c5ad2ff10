// Stand-in for Novell.Directory.Ldap.NETStandard (not served): search results, entries and attributes
// as the AD/OpenLDAP security provider reads them, filled from System.DirectoryServices.Protocols.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Novell.Directory.Ldap
{
    public class LdapSearchResults
    {
        private readonly Queue<LdapEntry> _entries;

        internal LdapSearchResults(IEnumerable<LdapEntry> entries)
        {
            _entries = new Queue<LdapEntry>(entries);
        }

        public int Count => _entries.Count;

        public bool HasMore()
        {
            return _entries.Count > 0;
        }

        public LdapEntry Next()
        {
            if (_entries.Count == 0)
                throw new InvalidOperationException("No more search results.");
            return _entries.Dequeue();
        }
    }

    public class LdapEntry
    {
        private readonly LdapAttributeSet _attributes;

        public LdapEntry(string dn, LdapAttributeSet attributes)
        {
            DN = dn;
            _attributes = attributes ?? new LdapAttributeSet();
        }

        public string DN { get; }

        public LdapAttributeSet getAttributeSet()
        {
            return _attributes;
        }
    }

    /// <summary>
    /// Holds LdapAttribute items; callers walk it as an ArrayList.
    /// </summary>
    public class LdapAttributeSet : ArrayList
    {
    }

    public class LdapAttribute
    {
        private readonly byte[][] _values;

        public LdapAttribute(string name, byte[][] values)
        {
            Name = name;
            _values = values ?? new byte[0][];
        }

        public string Name { get; }

        public sbyte[][] ByteValueArray => _values.Select(v => (sbyte[])(Array)v.ToArray()).ToArray();

        public string[] StringValueArray => _values.Select(v => Encoding.UTF8.GetString(v)).ToArray();

        public string StringValue => StringValueArray.FirstOrDefault();
    }

    public class LdapException : Exception
    {
        public const int CONNECT_ERROR = 91;

        public LdapException(string message, int resultCode, Exception innerException = null)
            : base(message, innerException)
        {
            ResultCode = resultCode;
        }

        public int ResultCode { get; }
    }
}
