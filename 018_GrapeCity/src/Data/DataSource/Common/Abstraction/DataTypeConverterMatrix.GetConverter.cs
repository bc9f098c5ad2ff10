/*
 * Returns a converter from an origin type to a target type: identity when the target is object or
 * equals the origin, else the Convert delegate stored in the matrix, or null when the matrix has
 * no value for that pair.
 */
using System;

namespace GrapeCity.Data.DataSource.Common.Abstraction
{
    public partial class DataTypeConverterMatrix
    {
        #region Public Method
        /// <summary>
        /// 检查类型可否转换。
        /// </summary>
        /// <param name="origin">The origin.</param>
        /// <param name="target">The target.</param>
        /// <returns></returns>
        public static Func<object, object> GetConverter(Type origin, Type target)
        {
            // This is tested first, so even an origin the matrix lacks, such as DBNull, passes to
            // object unchanged.
            if (target == typeof(object))
            {
                return o => o;
            }
            if (origin == target)
            {
                return o => o;
            }
            else if (_matrix.TryGetValue(origin, out var originInfo) && originInfo.TryGetValue(target, out var info))
            {
                return info.Convert;
            }

            return null;
        }
        #endregion
    }
}
