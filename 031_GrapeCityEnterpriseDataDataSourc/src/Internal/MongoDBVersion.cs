/*
 * Represents a MongoDB server version as both its text and an array of integer parts, built from a
 * dotted string, an int array or a BsonDocument with "version" and "versionArray" fields. Ordering
 * and equality use only the integer parts: CompareTo passes both arrays to IntArrayComparer, and
 * every relational and equality operator goes through CompareTo. The text is kept only for display
 * through VersionText and ToString.
 */
using System;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
    public class MongoDBVersion : IComparable<MongoDBVersion>
    {
        /// <summary>
        /// Display text only; it takes no part in comparisons, so two versions with different text
        /// still compare equal when their parts match.
        /// </summary>
        private readonly string _version;

        private readonly int[] _versionArray;

        /// <summary>
        /// Sets neither field, so a derived type using this constructor starts with null text and
        /// null parts.
        /// </summary>
        protected MongoDBVersion()
        {

        }

        public MongoDBVersion(string versionText)
        {
            if (string.IsNullOrEmpty(versionText))
            {
                throw new InvalidMongoDBVersionException("Invalid version text.");
            }
            else
            {
                _version = versionText;
                // Empty segments are dropped, so "3..2." gives [3, 2]. A non-numeric segment such
                // as "4.0-rc1" makes int.Parse throw a FormatException rather than
                // InvalidMongoDBVersionException.
                _versionArray =
                    (from t in versionText.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries)
                     select int.Parse(t)).ToArray();
            }
        }

        public MongoDBVersion(int[] versionArray)
        {
            if (versionArray == null || versionArray.Length == 0)
            {
                throw new InvalidMongoDBVersionException("Invalid version array.");
            }
            else
            {
                // Rebuilds the text by joining the parts, so [3, 6, 1] becomes "3.6.1". The array
                // is stored as passed, not copied.
                _version = string.Join(@".", versionArray);
                _versionArray = versionArray;
            }
        }

        /// <summary>
        /// Reads the text and the parts from separate fields without checking that they agree. A
        /// document whose two fields differ compares by "versionArray" but prints "version".
        /// </summary>
        public MongoDBVersion(BsonDocument versionDoc)
        {
            if (null == versionDoc)
            {
                throw new InvalidMongoDBVersionException("The mongodb version document is null.");
            }
            else
            {
                _version = GetVersionText(versionDoc);
                _versionArray = GetVersionArray(versionDoc);
            }
        }

        public string VersionText
        {
            get { return _version; }
        }

        private string GetVersionText(BsonDocument doc)
        {
            if (!doc.TryGetValue(@"version", out var val))
            {
                throw new InvalidMongoDBVersionException("No 'version' field provided in the mongodb version document.");
            }
            else if (null == val || val.IsBsonNull || !val.IsString)
            {
                throw new InvalidMongoDBVersionException("Invalid 'version' value detected in the mongodb version document.");
            }
            else
            {
                return val.AsString;
            }
        }

        private int[] GetVersionArray(BsonDocument doc)
        {
            if (!doc.TryGetValue(@"versionArray", out var val))
            {
                throw new InvalidMongoDBVersionException("No 'versionArray' field provided in the mongodb version document.");
            }
            else if (null == val || val.IsBsonNull || !val.IsBsonArray)
            {
                throw new InvalidMongoDBVersionException("Invalid 'versionArray' value detected in the mongodb version document.");
            }
            else
            {
                // Each element must be a BSON Int32; AsInt32 throws for any other element type,
                // such as a double or an Int64.
                return val.AsBsonArray.Select(i => i.AsInt32).ToArray();
            }
        }

        /// <summary>
        /// Builds a fresh instance on every access, from a document with parts [3, 2, 0, 0],
        /// through the same validation as any other version document.
        /// </summary>
        public static MongoDBVersion MongoDBVersion32
        {
            get
            {
                var doc = new BsonDocument();
                doc[@"version"] = @"3.2.0";
                doc[@"versionArray"] = new BsonArray(new int[] { 3, 2, 0, 0 });
                return new MongoDBVersion(doc);
            }
        }

        public static bool operator >(MongoDBVersion v1, MongoDBVersion v2)
        {
            return 1 == v1.CompareTo(v2);
        }

        public static bool operator <(MongoDBVersion v1, MongoDBVersion v2)
        {
            return -1 == v1.CompareTo(v2);
        }

        public static bool operator >=(MongoDBVersion v1, MongoDBVersion v2)
        {
            return v1.CompareTo(v2) >= 0;
        }

        public static bool operator <=(MongoDBVersion v1, MongoDBVersion v2)
        {
            return v1.CompareTo(v2) <= 0;
        }

        /// <summary>
        /// Two null references are equal and a single null is unequal. Otherwise the result is
        /// CompareTo returning zero, so only the integer parts matter.
        /// </summary>
        public static bool operator ==(MongoDBVersion v1, MongoDBVersion v2)
        {
            if (ReferenceEquals(v1, null) && ReferenceEquals(v2, null)) return true;
            if (ReferenceEquals(v1, null) || ReferenceEquals(v2, null)) return false;
            return v1.CompareTo(v2) == 0;
        }

        public static bool operator !=(MongoDBVersion v1, MongoDBVersion v2)
        {
            return !(v1 == v2);
        }

        /// <summary>
        /// A null argument sorts below every version. Non-null values are ordered by
        /// IntArrayComparer over the two part arrays.
        /// </summary>
        public int CompareTo(MongoDBVersion other)
        {
            if (ReferenceEquals(other, null))
            {
                return 1;
            }
            var comparer = new IntArrayComparer(_versionArray);
            var otherComparer = new IntArrayComparer(other._versionArray);
            return comparer.CompareTo(otherComparer);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires identical runtime types, so a derived instance never Equals a base
            // instance, even when == on the same pair returns true.
            if (GetType() != obj.GetType()) return false;
            var that = obj as MongoDBVersion;
            return !ReferenceEquals(that, null) && this == that;
        }

        public override int GetHashCode()
        {
            // Trailing zero parts are left out, so the hash agrees with any comparison that
            // treats "3.2" and "3.2.0" as equal.
            var hash = 17;
            var length = _versionArray.Length;
            while (length > 0 && _versionArray[length - 1] == 0) length--;
            for (var i = 0; i < length; i++) hash = unchecked(hash * 31 + _versionArray[i]);
            return hash;
        }

        /// <summary>
        /// Returns the stored text, which for document-built versions is the server's string rather
        /// than the joined parts.
        /// </summary>
        public override string ToString()
        {
            return _version;
        }
    }
}
