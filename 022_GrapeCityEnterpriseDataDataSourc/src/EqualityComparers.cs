/*
 * Three object comparers decide equality when the two values may be of different CLR types. One
 * converts the right value to a fixed type with Convert.ChangeType, one passes the left value
 * through a supplied converter, and one converts both sides with their own converters. In each,
 * DBNull is equal only to DBNull and is never converted.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor
{
    internal class EqualityComparerConvertingRightSide : IEqualityComparer<object>
    {
        private Type _convertRightValueToType;
        public EqualityComparerConvertingRightSide(Type typeToConvertRightValueTo)
        {
            _convertRightValueToType = typeToConvertRightValueTo;
        }
        public bool Equals(object x, object y)
        {
            // When y is not DBNull it is converted to the configured type before comparing, so x
            // must be non-null; with Int32 as the target, x = 5 and y = "5" become 5 and 5 and
            // compare equal.
            if (y != DBNull.Value) return x.Equals(Convert.ChangeType(y, _convertRightValueToType));
            // DBNull on the right matches only DBNull on the left.
            return x == DBNull.Value;
        }

        public int GetHashCode(object obj)
        {
            return base.GetHashCode();
        }
    }

    internal class EqualityComparerConvertingLeftSide : IEqualityComparer<object>
    {
        private Func<object, object> _leftConverter;
        public EqualityComparerConvertingLeftSide(Func<object, object> leftConverter)
        {
            _leftConverter = leftConverter;
        }
        public bool Equals(object x, object y)
        {
            // Only the left value is converted and then compared against y as it stands.
            if (x != DBNull.Value) return _leftConverter(x).Equals(y);
            return y == DBNull.Value;
        }

        public int GetHashCode(object obj)
        {
            return base.GetHashCode();
        }
    }

    internal class EqualityComparerConvertingBothSides : IEqualityComparer<object>
    {
        private Func<object, object> _leftConverter;
        private Func<object, object> _rightConverter;
        public EqualityComparerConvertingBothSides(Func<object, object> leftConverter, Func<object, object> rightConverter)
        {
            _leftConverter = leftConverter;
            _rightConverter = rightConverter;
        }
        public bool Equals(object x, object y)
        {
            // Both DBNull checks come first, so neither converter is ever called with DBNull.
            if (x == DBNull.Value) return y == DBNull.Value;
            if (y == DBNull.Value) return x == DBNull.Value;
            return _leftConverter(x).Equals(_rightConverter(y));
        }

        public int GetHashCode(object obj)
        {
            return base.GetHashCode();
        }
    }
}
