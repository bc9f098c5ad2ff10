/*
 * Builds a converter that turns one input value into an object array by running each member
 * selector on it in list order, so slot i holds selector i's result.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataSource.SqlParse;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// 将大元组（如 TupleClass&lt;T1, ..., Tn&gt; ）转换为数组的 Converter 工具类。
    /// </summary>
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// 获得将大元组（如 TupleClass&lt;T1, ..., Tn&gt; ）转换为数组的 Converter 。
        /// </summary>
        public static ToArrayConverter<Tin> GetToArrayConverter<Tin>(IList<Func<Tin, object>> memberSelectors)
        {
            // The count is read once, when the converter is built, not on each call.
            var count = memberSelectors.Count;
            return r =>
            {
                // Each call allocates a new array, so results from different calls do not share
                // storage.
                var array = new object[count];
                for (var i = 0; i < count; i++)
                    array[i] = memberSelectors[i].Invoke(r);
                return array;
            };
        }
    }
}
