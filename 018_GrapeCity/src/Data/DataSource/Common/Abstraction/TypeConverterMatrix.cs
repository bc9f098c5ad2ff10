using System;

namespace GrapeCity.Data.DataSource.Common.Abstraction
{
    /// <summary>
    /// The side whose value is converted to the compatible type (First = the first type given), or none.
    /// </summary>
    public enum ConverterSide
    {
        None = 0,
        First = 1,
        Second = 2,
        LeftSide = First,
        RightSide = Second,
        Left = First,
        Right = Second,
        Origin = First,
        Target = Second,
        Equal = None,
    }

    /// <summary>
    /// 处理Type的修改和比较
    /// </summary>
    public partial class DataTypeConverterMatrix
    {
        #region Private Variable
        /// <summary>
        /// 用于表示Null。
        /// </summary>
        private static object _null = DBNull.Value;

        /// <summary>
        /// This is one cell of the matrix for a (left, right) type pair. Result type fields without
        /// a matching operation are resolved by the caller.
        /// </summary>
        private class TypeOperationInfo
        {
            /// <summary>
            /// This converts a value of the row type to the column type. It maps null and DBNull to
            /// DBNull.Value before any cast runs.
            /// </summary>
            public Func<object, object> Convert;

            public Type Add_ResultType;
            public Func<object, object, object> Add_Operation;

            public Type Sub_ResultType;
            public Func<object, object, object> Sub_Operation;

            public Type Mul_ResultType;
            public Func<object, object, object> Mul_Operation;

            public Type Div_ResultType;
            public Func<object, object, object> Div_Operation;

            public Type Mod_ResultType;
            public Func<object, object, object> Mod_Operation;
        }
        #endregion

        #region GetCompatibleTypeOperationDescriptor
        /// <summary>
        /// 若不能找到，返回空。
        /// </summary>
        /// <param name="type1">The type1.</param>
        /// <param name="type2">The type2.</param>
        /// <returns></returns>
        public static (ConverterSide t, Type compatibleType, Func<object, object> converter)
            GetCompatibleTypeConverter(Type type1, Type type2)
        {
            /*
             * 其他不支持的类型都视作object类型
             * Other unsupported types are considered as object type.
             */
            Type t1 = _fennetixDataTypePriority.ContainsKey(type1) ? type1 : typeof(object);
            // Unlisted types, including DBNull, count as object, which has the lowest priority of
            // 0.
            Type t2 = _fennetixDataTypePriority.ContainsKey(type2) ? type2 : typeof(object);

            // When both sides fold to the same type, no conversion is needed, so the converter is
            // null.
            if (t1 == t2)
            {
                return (ConverterSide.None, t1, null);
            }
            else
            {
                // Priority is the index in _fennetixDataTypes. For example, int (8) against double
                // (14) picks double and converts the int side. On ties the first side wins, but a
                // tie only happens for equal types, which were handled above.
                var isT1High = _fennetixDataTypePriority[t1] >= _fennetixDataTypePriority[t2];
                var type = isT1High ? t1 : t2;
                // The converter may be null when the matrix has no Convert for that direction.
                Func<object, object> converter = isT1High ? GetConverter(t2, t1) : GetConverter(t1, t2);
                return (isT1High ? ConverterSide.Second : ConverterSide.First, type, converter);
            }
        }
        #endregion
    }
}
