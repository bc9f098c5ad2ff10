/*
 * Orders and compares integer arrays part by part, like dotted version numbers. CompareTo holds
 * all the ordering logic, and the relational and equality operators call it. Equals and
 * GetHashCode follow its rule that extra trailing parts count only when positive, so [1, 2] and
 * [1, 2, 0] are equal and hash alike.
 */
using System;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
    public class IntArrayComparer : IComparable<IntArrayComparer>
    {
        /// <summary>
        /// Stored as the reference passed in, not a copy, so later changes to the caller's array
        /// change later comparisons.
        /// </summary>
        private readonly int[] _data;

        protected IntArrayComparer() { }

        public IntArrayComparer(int[] data)
        {
            _data = data;
        }

        #region [ Overloads ]

        public static bool operator >(IntArrayComparer v1, IntArrayComparer v2)
        {
            return v1.CompareTo(v2) == 1;
        }

        public static bool operator <(IntArrayComparer v1, IntArrayComparer v2)
        {
            return v1.CompareTo(v2) == -1;
        }

        public static bool operator >=(IntArrayComparer v1, IntArrayComparer v2)
        {
            return v1.CompareTo(v2) >= 0;
        }

        public static bool operator <=(IntArrayComparer v1, IntArrayComparer v2)
        {
            return v1.CompareTo(v2) <= 0;
        }

        /// <summary>
        /// Two nulls are equal and one null is unequal before CompareTo is reached, because
        /// CompareTo is an instance call on v1.
        /// </summary>
        public static bool operator ==(IntArrayComparer v1, IntArrayComparer v2)
        {

            if (ReferenceEquals(v1, null) && ReferenceEquals(v2, null))
            {
                return true;
            }
            if (ReferenceEquals(v1, null) || ReferenceEquals(v2, null))
            {
                return false;
            }

            return v1.CompareTo(v2) == 0;
        }

        public static bool operator !=(IntArrayComparer v1, IntArrayComparer v2)
        {
            return !(v1 == v2);
        }

        #endregion [ Overloads ]

        #region [ IComparable<IntArrayComparer> Members ]

        public int CompareTo(IntArrayComparer other)
        {
            // A null other sorts below any instance.
            if (ReferenceEquals(other, null))
            {
                return 1;
            }

            int c = 0;
            // Parts at shared indexes decide first. For example, [1, 3] against [1, 2, 9] returns
            // 1 at index 1 without looking at the 9.
            while (c < _data.Length && c < other._data.Length)
            {
                if (_data[c] > other._data[c])
                {
                    return 1;
                }
                if (_data[c] < other._data[c])
                {
                    return -1;
                }
                c++;
            }
            // Leftover parts matter only when the shared prefix matches. The side with any
            // positive leftover is greater, so [1, 2] against [1, 2, 0, 3] gives -1, while
            // leftovers that are only zeros or negatives leave the result at 0.
            while (c < _data.Length)
            {
                if (_data[c++] > 0)
                {
                    return 1;
                }
            }
            while (c < other._data.Length)
            {
                if (other._data[c++] > 0)
                {
                    return -1;
                }
            }

            return 0;
        }

        #endregion [ IComparable<IntArrayComparer> Members ]

        #region [ Object Overrides ]

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requiring the exact same type means an instance of a derived type never equals a
            // base instance, even with the same parts.
            if (GetType() != obj.GetType())
            {
                return false;
            }

            IntArrayComparer other = obj as IntArrayComparer;
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return CompareTo(other) == 0;
        }

        public override int GetHashCode()
        {
            if (_data == null)
            {
                return 0;
            }
            // Trailing parts that are not positive do not affect equality.
            int end = _data.Length;
            while (end > 0 && _data[end - 1] <= 0)
            {
                end--;
            }
            // unchecked lets the multiply-add wrap on overflow instead of throwing in a checked
            // build.
            unchecked
            {
                int hash = 17;
                for (int i = 0; i < end; i++)
                {
                    hash = hash * 31 + _data[i];
                }
                return hash;
            }
        }

        public override string ToString()
        {
            // Produces the dotted form, e.g. [1, 2, 3] becomes "1.2.3".
            return string.Join(".", _data);
        }

        #endregion [ Object Overrides ]
    }
}
