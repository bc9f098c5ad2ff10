/*
 * Describes one data type T with an integer code, a value converter and a comparer for boxed
 * values, all fixed once in the constructor. EnsureChangeType turns any value into T through
 * Convert.ChangeType, and maps null and DBNull to default(T). ComparerWrapper orders boxed values
 * so that null and DBNull sort before everything else. Strings are compared with invariant-culture
 * rules, and every other type is compared with Comparer<T>.Default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GrapeCity.Enterprise.Data.DataSource.Common
{
    internal class GCType<T> : IGCDataType
    {
        #region Constructor
        public GCType(int typeCode)
        {
            DataType = typeof(T);
            TypeCode = typeCode;

            EnsureChangeType = MakeTypeConverter();

            // Strings get a culture-independent comparer, so sort order does not change with the
            // current thread culture.
            if (typeof(T) == typeof(string))
            {
                ComparerWrapper = GetInvariantCultureStringComparer();
            }
            else
            {
                ComparerWrapper = GetComparerWrapper();
            }
        }
        #endregion Constructor

        #region Properties

        public Type DataType { get; private set; }
        public int TypeCode { get; private set; }
        public IComparer<object> ComparerWrapper { get; private set; }

        public Func<object, object> EnsureChangeType { get; private set; }
        #endregion Properties

        #region Private Methods

        private Func<object, object> MakeTypeConverter()
        {
            return (o) =>
            {
                T defaultValue = default(T);
                // Convert.ChangeType throws when the value cannot be converted to T, for example a
                // non-numeric string converted to int.
                return (o != null && o != DBNull.Value) ? Convert.ChangeType(o, this.DataType) : Convert.ChangeType(defaultValue, this.DataType);
            };
        }

        private IComparer<object> GetInvariantCultureStringComparer()
        {
            var defaultComparer = CultureInfo.InvariantCulture.CompareInfo.GetStringComparer(CompareOptions.None);

            return Comparer<object>.Create((o1, o2) =>
            {
                // Null and DBNull are equal to each other and less than any real value, so
                // comparing DBNull with "a" gives -1 and comparing "a" with null gives 1.
                if (o1 == null || object.ReferenceEquals(o1, DBNull.Value))
                {
                    // 空值排在前面
                    return (o2 == null || object.ReferenceEquals(o2, DBNull.Value)) ? 0 : -1;
                }
                else
                {
                    return (o2 != null && !object.ReferenceEquals(o2, DBNull.Value)) ? defaultComparer.Compare((string)o1, (string)o2) : 1;
                }
            });
        }

        private IComparer<object> GetComparerWrapper()
        {
            var defaultComparer = Comparer<T>.Default;
            return Comparer<object>.Create((o1, o2) =>
            {
                if (o1 == null || object.ReferenceEquals(o1, DBNull.Value))
                {
                    // 空值排在前面
                    return (o2 == null || object.ReferenceEquals(o2, DBNull.Value)) ? 0 : -1;
                }
                else
                {
                    // (T)o1 is an unboxing cast, so both values must already be boxed as exactly
                    // T; a boxed int compared by a GCType<long> throws InvalidCastException.
                    return (o2 != null && !object.ReferenceEquals(o2, DBNull.Value)) ? defaultComparer.Compare((T)o1, (T)o2) : 1;
                }
            });
        }
        #endregion Private Methods
    }

}
