/*
 * Holds a user's attribute map and group list, and converts them to and from a compact Base64
 * binary form used inside security tickets. Serialize writes a version byte of 1, an attribute
 * count, length-prefixed UTF-8 key/value pairs, a group count and length-prefixed group names.
 * Deserialize reads the same layout back into a case-insensitive dictionary and returns null on a
 * version mismatch or any error. Equality and hashing look only at attributes and groups, not at
 * User.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace GrapeCity.Enterprise.Identity.ActiveDirectorySecurityProvider
{
    [Serializable]
    internal sealed class UserData
    {
        private readonly IDictionary<string, string> _attributes;
        private readonly string[] _groups;

        public UserData(string user, IDictionary<string, string> attributes, string[] groups)
        {
            if (attributes == null)
                throw new ArgumentNullException(nameof(attributes));

            _attributes = attributes;
            // A null group list becomes an empty array, so Groups is never null; a null attributes
            // map is rejected instead.
            _groups = groups ?? new string[] { };
            User = user;
        }

        public string User { get; private set; }

        public IDictionary<string, string> Attributes => _attributes;

        public string[] Groups => _groups;

        public string GetAttribute(string name)
        {
            // The lookup uses the comparer of the dictionary passed in; dictionaries built by
            // Deserialize ignore case.
            return _attributes.TryGetValue(name, out var value) ? value : null;
        }

        public string Serialize()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(stream);

                // This is the format version, and Deserialize rejects any other first byte. For
                // example, attribute "mail"="a@b" with no groups gives 1+4+(4+4)+(4+3)+4 = 24
                // bytes, which is 32 Base64 characters.
                writer.Write((byte)1);

                // Attributes.
                writer.Write(Attributes.Count);
                foreach (var p in Attributes)
                {
                    WriteString(writer, p.Key);
                    WriteString(writer, p.Value);
                }

                // Groups.
                writer.Write(Groups.Length);
                foreach (var p in Groups)
                    WriteString(writer, p);

                stream.Flush();
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        private static void WriteString(BinaryWriter writer, string s)
        {
            // Each string is written as a 4-byte byte count followed by its UTF-8 bytes, so
            // non-ASCII text takes more bytes than characters. A null string makes GetBytes throw.
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            writer.Write(bytes.Length);
            writer.Write(bytes);
        }

        private static string ReadString(BinaryReader reader)
        {
            int length = reader.ReadInt32();
            byte[] bytes = new byte[length];
            reader.Read(bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }

        public static UserData Deserialize(string user, string s)
        {
            if (string.IsNullOrEmpty(s))
                return null;

            try
            {
                MemoryStream stream = new MemoryStream(Convert.FromBase64String(s));
                BinaryReader reader = new BinaryReader(stream);

                int version = reader.ReadByte();
                if (version != 1)
                    return null;

                // Attributes.
                int length = reader.ReadInt32();
                // Keys that differ only in case collide here and Add throws, which the catch turns
                // into a null result.
                var attributes = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                for (int i = 0; i < length; i++)
                {
                    string key = ReadString(reader);
                    string value = ReadString(reader);
                    attributes.Add(key, value);
                }

                // Groups.
                length = reader.ReadInt32();
                string[] groups = new string[length];
                for (int i = 0; i < length; i++)
                    groups[i] = ReadString(reader);

                return new UserData(user, attributes, groups);
            }
            catch (Exception e)
            {
                // Any decoding or format error, including truncated data, yields null rather than
                // an exception.
                Console.WriteLine("Unable to deserialize user data.", e);
                return null;
            }
        }

        public int Size
        {
            get
            {
                // Estimates 2 bytes per UTF-16 character plus 8. For "mail"="a@b" with no groups
                // it returns 8+8+6 = 22.
                int s = 8;

                foreach (var p in _attributes)
                {
                    s += p.Key.Length * 2;  // number of bytes = number of chars * 2
                    s += p.Value.Length * 2;
                }

                foreach (var p in _groups)
                    s += p.Length * 2;

                return s;
            }
        }

        public UserData Clone()
        {
            // The clone reuses the same dictionary and array instances, so changes made through
            // one are visible in the other.
            return new UserData(User, _attributes, _groups);
        }

        public override int GetHashCode()
        {
            int hashCode = 0;

            // XOR makes the hash independent of enumeration order, in line with Equals, which also
            // ignores order.
            foreach (var p in _attributes)
            {
                hashCode ^= p.Key.GetHashCode();
                if (p.Value != null)
                    hashCode ^= p.Value.GetHashCode();
            }

            foreach (var p in _groups)
            {
                if (p != null)
                    hashCode ^= p.GetHashCode();
            }

            return hashCode;
        }

        public override bool Equals(object obj)
        {
            var userData = obj as UserData;
            if (userData == null)
                return false;

            // Groups are compared by count and then by case-insensitive membership, in any order.
            if (_groups.Length != userData._groups.Length)
                return false;
            if (!AreEqual(_attributes, userData._attributes, StringComparison.InvariantCultureIgnoreCase))
                return false;
            foreach (string p in _groups)
            {
                if (!userData._groups.Contains(p, StringComparer.InvariantCultureIgnoreCase))
                    return false;
            }

            return true;
        }

        private static bool AreEqual<TKey, TValue>(IDictionary<TKey, TValue> x, IDictionary<TKey, TValue> y, StringComparison comparison)
        {
            if (x.Count != y.Count)
                return false;
            foreach (var p1 in x)
            {
                // Keys are looked up with y's own comparer, and values are compared as strings
                // under the given comparison; a missing key fails the comparison.
                if (y.TryGetValue(p1.Key, out var p2))
                {
                    if (string.Compare(p1.Value as string, p2 as string, comparison) != 0)
                        return false;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
    }
}
