using System;
using System.Collections.Generic;

namespace Belrovan.Data.Abstraction.Impl
{
    /// <summary>
    /// Compares string keys ordinally with a hash that is the same in every process; DBNull and
    /// other non-string keys fall back to their own equality.
    /// </summary>
    public sealed class NonRandomizedStringEqualityComparer : IEqualityComparer<object>
    {
        public static readonly NonRandomizedStringEqualityComparer Default = new NonRandomizedStringEqualityComparer();

        private NonRandomizedStringEqualityComparer()
        {
        }

        public new bool Equals(object x, object y)
        {
            if (x is string sx && y is string sy)
            {
                return string.Equals(sx, sy, StringComparison.Ordinal);
            }

            return object.Equals(x, y);
        }

        public int GetHashCode(object obj)
        {
            if (obj is string s)
            {
                // Same hash in every process, unlike string.GetHashCode.
                unchecked
                {
                    int hash1 = (5381 << 16) + 5381;
                    int hash2 = hash1;
                    for (int i = 0; i < s.Length; i += 2)
                    {
                        hash1 = ((hash1 << 5) + hash1) ^ s[i];
                        if (i + 1 < s.Length)
                        {
                            hash2 = ((hash2 << 5) + hash2) ^ s[i + 1];
                        }
                    }

                    return hash1 + (hash2 * 1566083941);
                }
            }

            return obj?.GetHashCode() ?? 0;
        }
    }
}
