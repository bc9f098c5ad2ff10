/*
 * Value equality for one schema: its name plus an ordered array of table metadata, compared
 * position by position. The same tables in a different order make two schemas unequal.
 */
using System;
using System.Diagnostics.CodeAnalysis;


namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Model
{
    public class MonetDbSchemaMeta : IEquatable<MonetDbSchemaMeta>
    {
        public string Name { get; set; }

        public MonetDbTableMeta[] Tables { get; set; }

        public bool Equals([AllowNull] MonetDbSchemaMeta other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;

            var left = this;
            var right = other;

            // Name must be non-null on this instance for both Equals and GetHashCode.
            if (!left.Name.Equals(right.Name))
                return false;

            if (ReferenceEquals(left.Tables, right.Tables))
                return true;

            if (left.Tables == null || right.Tables == null)
                return false;

            if (left.Tables.Length != right.Tables.Length)
                return false;

            for (int i = 0; i < left.Tables.Length; i++)
            {
                if (left.Tables[i] != right.Tables[i])
                    return false;
            }

            return true;
        }

        public static bool operator ==(MonetDbSchemaMeta left, MonetDbSchemaMeta right)
        {
            // object.Equals(left, right) returns true for two nulls and false for one null;
            // otherwise it calls the virtual Equals(object), which lands in the typed Equals.
            return Equals(left, right);
        }

        public static bool operator !=(MonetDbSchemaMeta left, MonetDbSchemaMeta right)
        {
            return !Equals(left, right);
        }

        public override bool Equals(object obj) => Equals(obj as MonetDbSchemaMeta);
        public override int GetHashCode()
        {
            int hash = 17;
            // Each table hash is folded in as hash * 23 ^ value, so table order changes the
            // result, matching the order-sensitive Equals.
            hash = hash * 23 ^ Name.GetHashCode();
            if (Tables != null)
            {
                foreach (var value in Tables)
                {
                    hash = hash * 23 ^ value.GetHashCode();
                }
            }

            return hash;
        }
    }
}
