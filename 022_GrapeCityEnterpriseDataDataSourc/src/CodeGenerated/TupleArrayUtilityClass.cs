using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// 表示实现通用方法 API 的静态类
    /// </summary>
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// Converts objects to Tuple Array object
        /// </summary>
        /// <param name="selectorList">The selector list.</param>
        /// <returns>Func&lt;T, System.Object[]&gt;.</returns>
        public static Func<Tin, object[]> ToTupleArray<Tin>(this List<Func<Tin, object>> selectorList)
        {
            // The list is captured, not copied, so later edits to it affect every call.
            return r =>
            {
                // Width follows the number of selectors in the list at the time of the call.
                var tuple = new object[selectorList.Count];
                for (var i = 0; i < tuple.Length; i++)
                {
                    tuple[i] = selectorList[i](r);
                }
                return tuple;
            };
        }
    }
}
