/*
 * Value equality for a database metadata snapshot: a connection string plus an ordered array of
 * schemas. The schemas are compared element by element through the schema type's own equality, so
 * two snapshots are equal only when every schema and table matches in the same order.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Model
{
    public class MonetDbMeta : IEquatable<MonetDbMeta>
    {
        public string ConnectionString { get; set; }

        public MonetDbSchemaMeta[] Schemas { get; set; }

        public bool Equals([AllowNull] MonetDbMeta other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;

            var left = this;
            var right = other;

            // ConnectionString must be non-null on this instance, or this call throws
            // NullReferenceException.
            if (!left.ConnectionString.Equals(right.ConnectionString))
                return false;

            // The same array, or both arrays null, counts as equal; only one null counts as
            // different.
            if (ReferenceEquals(left.Schemas, right.Schemas))
                return true;

            if (left.Schemas == null || right.Schemas == null)
                return false;

            if (left.Schemas.Length != right.Schemas.Length)
                return false;

            for (int i = 0; i < left.Schemas.Length; i++)
            {
                // Uses the overloaded != operator, which goes through object.Equals and so handles
                // null elements.
                if (left.Schemas[i] != right.Schemas[i])
                    return false;
            }

            return true;
        }

        public static bool operator ==(MonetDbMeta left, MonetDbMeta right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(MonetDbMeta left, MonetDbMeta right)
        {
            return !Equals(left, right);
        }

        public override bool Equals(object obj) => Equals(obj as MonetDbMeta);
        public override int GetHashCode()
        {
            int hash = 17;
            // Only the connection string and each table's hash enter the hash, not schema names;
            // equal objects still get equal hashes.
            hash = hash * 23 ^ ConnectionString.GetHashCode();
            if (Schemas != null)
            {
                foreach (var value in Schemas.SelectMany(p => p.Tables ?? Enumerable.Empty<MonetDbTableMeta>()).Select(p => p.GetHashCode()))
                {
                    hash = hash * 23 ^ value;
                }
            }

            return hash;
        }
    }
}
