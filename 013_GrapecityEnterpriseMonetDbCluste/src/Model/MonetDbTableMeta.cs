/*
 * Value equality for one table's metadata: name, last update time and row count must all match,
 * and a null time or count equals only another null.
 */
using System;
using System.Diagnostics.CodeAnalysis;


namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Model
{
    public class MonetDbTableMeta : IEquatable<MonetDbTableMeta>
    {
        public string Name { get; set; }

        public DateTime? LastUpdate { get; set; }

        public long? RowCount { get; set; }

        public bool Equals([AllowNull] MonetDbTableMeta other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;

            var left = this;
            var right = other;

            if (!left.Name.Equals(right.Name)) return false;
            // Nullable Equals treats two nulls as equal and a null against a value as different.
            if (!left.LastUpdate.Equals(right.LastUpdate)) return false;
            if (!left.RowCount.Equals(right.RowCount)) return false;

            return true;
        }

        public static bool operator ==(MonetDbTableMeta left, MonetDbTableMeta right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(MonetDbTableMeta left, MonetDbTableMeta right)
        {
            return !Equals(left, right);
        }

        public override bool Equals(object obj) => Equals(obj as MonetDbTableMeta);
        public override int GetHashCode()
        {
            // unchecked lets the multiplications wrap instead of throwing when the build uses
            // checked arithmetic.
            unchecked
            {
                int hash = 17;
                hash = hash * 23 ^ Name.GetHashCode();
                // Null fields are skipped, so a table with no LastUpdate or RowCount hashes on its
                // name alone.
                if (LastUpdate.HasValue)
                    hash = hash * 23 ^ LastUpdate.GetHashCode();

                if (RowCount.HasValue)
                    hash = hash * 23 ^ RowCount.GetHashCode();

                return hash;
            }
        }
    }
}
