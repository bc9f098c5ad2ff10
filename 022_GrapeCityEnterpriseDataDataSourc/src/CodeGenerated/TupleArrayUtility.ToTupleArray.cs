/*
 * Turns group-by query rows into object arrays and handles arrays that end with an extra index
 * value. ToTupleArray applies every selector to each row, and RemoveValueTupleIndex drops that
 * trailing value. The tuple-conversion and merge methods pick a function by the input array's
 * length and call it. Contain and GetValueOfArrayTuple check bounds at runtime.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// from ValueTupleUtility in Fennetix.Data.Common.Abstraction.
    /// use for group by query result.
    /// copy here to reduce Fennetix.Data.Common.Abstraction dependency, may be changed in the future.
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// 把元祖格式的数据转为数组格式。
        /// </summary>
        public static List<object[]> ToTupleArray<Tin>(List<Tin> data
            , List<Func<Tin, object>> selects)
        {
            // Rows keep their input order and each array follows selector order, so 3 rows and 2
            // selectors give 3 arrays of length 2.
            List<object[]> retVal = new List<object[]>(data.Count);
            for (int i = 0; i < data.Count; i++)
            {
                // 把为元祖的值取出。
                retVal.Add(selects.Select(a => a(data[i])).ToArray());
            }
            return retVal;
        }

        static readonly List<Func<ValueTuple<int, object[]>, object>>[] __valueTupleStaticData;
        static readonly List<Func<object[], object, object[]>>[] __mergeAndTupleArrayStaticData;

        public static object[] RemoveValueTupleIndex(this object[] data)
        {
            // An input of [a, b, 5] gives [a, b], and an empty array gives an empty result.
            return data.Take(data.Length-1).ToArray();
        }

        public static object[] ToTupleAndTupleArray<Tin>(object[] data)
        {
            return GetOrBuildeToTupleAndTupleArray<Tin>(data.Length)(data);
        }

        //列值加上索引是总列数
        public static object[] MergeAndTupleArray(object[] data, object index)
        {
            // The input's length picks the merge function.
            return GetOrBuildMergeAndTupleArray(data.Length)(data, index);
        }

        public static bool Contain(dynamic list, int index)
        {
            // The bound methods are looked up at runtime. The lower bound is inclusive and the
            // upper bound is exclusive.
            return index < list.MaxExclusiveIndex() && index >= list.MinInclusiveIndex();
        }

        public static object GetValueOfArrayTuple(dynamic data, int index)
        {
            // An out-of-range index returns null instead of throwing.
            return Contain(data, index) ? data[index] : null;
        }
    }

}
