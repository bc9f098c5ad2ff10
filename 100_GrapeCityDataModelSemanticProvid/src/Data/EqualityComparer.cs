/*
 * Compares two values by content rather than by reference, looking through arrays and other
 * sequences element by element, comparing strings by culture with optional case folding and
 * comparing numbers of different types by value. AreEqual picks a rule in a fixed order, and the
 * sequence helpers call back into it for each element, so nested collections are compared to any
 * depth. Each string comparison reads CaseInsensitive at the moment it runs.
 */
using System;
using System.Collections;

namespace GrapeCity.DataModel.SemanticProvider.Data
{
    internal class EqualityComparer
    {
        /// <summary>
        /// Defaults to false; it applies to strings at every nesting level, since element
        /// comparisons go back through AreEqual.
        /// </summary>
        public bool CaseInsensitive { get; set; }

        public bool AreEqual(object x, object y)
        {
            // Two nulls are equal; one null never equals a value.
            if (x == null || y == null)
                return x == y;
            if (x == y)
                return true;

            var typeX = x.GetType();
            var typeY = y.GetType();

            // Both sides must be arrays, so an array against a List of the same items falls
            // through to the sequence rule instead.
            if (typeX.IsArray && typeY.IsArray)
            {
                return ArraysEqual((Array)x, (Array)y);
            }

            if (x is string && y is string)
            {
                return StringsEqual((string)x, (string)y);
            }

            // Strings are excluded so that a string against a char array is not compared character
            // by character; that pair ends at the Equals call and gives false.
            if (x is IEnumerable && y is IEnumerable && !(x is string) && !(y is string))
            {
                return EnumerablesEqual((IEnumerable)x, (IEnumerable)y);
            }

            if (IsNumericType(x) && IsNumericType(y))
            {
                return NumericsEqual(x, y);
            }
            
            // Char is not treated as numeric, so 'a' against 97 reaches Equals and is false.
            return x.Equals(y);
        }

        private bool ArraysEqual(Array x, Array y)
        {
            var rank = x.Rank;
            if (rank != y.Rank)
                return false;

            // Dimension 0 is skipped because a different outer length changes the element count,
            // which the sequence walk detects. Inner lengths must match because a 2x3 and a 3x2
            // array both hold six elements.
            for (var i = 1; i < rank; i++)
            {
                if (x.GetLength(i) != y.GetLength(i))
                    return false;
            }

            return EnumerablesEqual(x, y);
        }

        private bool EnumerablesEqual(IEnumerable x, IEnumerable y)
        {
            IEnumerator enumX = x.GetEnumerator();
            IEnumerator enumY = y.GetEnumerator();

            // Enumerate both lists concurrently
            bool hasMoreX, hasMoreY;
            do
            {
                hasMoreX = enumX.MoveNext();
                hasMoreY = enumY.MoveNext();
                // Both sequences ended together with every pair equal. If only one ends, hasMoreX
                // differs from hasMoreY and the loop stops with false, before Current is read from
                // a finished enumerator.
                if (!(hasMoreX | hasMoreY))
                    return true;
            }
            while (hasMoreX == hasMoreY && AreEqual(enumX.Current, enumY.Current));

            return false;
        }

        private bool StringsEqual(string x, string y)
        {
            // Uses the current culture, so results follow the culture setting of the calling
            // thread.
            var comparison = CaseInsensitive 
                ? StringComparison.CurrentCultureIgnoreCase
                : StringComparison.CurrentCulture;
            return String.Compare(x, y, comparison) == 0;
        }

        private static bool IsNumericType(object obj)
        {
            if (obj != null)
            {
                var tc = Type.GetTypeCode(obj.GetType());

                switch (tc)
                {
                    case TypeCode.SByte:
                    case TypeCode.Int16:
                    case TypeCode.Int32:
                    case TypeCode.Int64:
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                    case TypeCode.Byte:
                    case TypeCode.UInt16:
                    case TypeCode.UInt32:
                    case TypeCode.UInt64:
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Converts both sides to the widest kind either one holds, checked in this order: double,
        /// single, decimal, then 64-bit, then 32-bit. For example, 1 against 1.0 becomes 1.0 ==
        /// 1.0, which is true, and int -1 against uint 4294967295 becomes Int64 -1 against
        /// 4294967295, which is false.
        /// </summary>
        private static bool NumericsEqual(object x, object y)
        {
            if (x is Double || y is Double)
            {
                return Convert.ToDouble(x) == Convert.ToDouble(y);
            }
            if (x is Single || y is Single)
            {
                return Convert.ToSingle(x) == Convert.ToSingle(y);
            }
            if (x is Decimal || y is Decimal)
            {
                return Convert.ToDecimal(x) == Convert.ToDecimal(y);
            }
            if (x is UInt64 || y is UInt64)
            {
                // Compared as decimals, which hold every Int64 and UInt64 value exactly, so -1
                // against 1UL is false.
                return Convert.ToDecimal(x) == Convert.ToDecimal(y);
            }
            if (x is Int64 || y is Int64)
            {
                return Convert.ToInt64(x) == Convert.ToInt64(y);
            }
            if (x is UInt32 || y is UInt32)
            {
                return Convert.ToInt64(x) == Convert.ToInt64(y);
            }

            // Only byte, sbyte, Int16, UInt16 and Int32 remain here, and all of them fit in Int32.
            return Convert.ToInt32(x) == Convert.ToInt32(y);
        }
    }
}
