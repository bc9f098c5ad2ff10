/*
 * Builds fixed-length object arrays of 344, 345 or 346 elements from one input row. Each sized
 * method passes its length to a shared helper, which fills slot i with the result of invoking f[i]
 * on the row, so f needs at least that many entries.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            #region 将一个对象转换为一维数组
            /// <summary>
            /// 将一个对象转换为 344 个元素的一维数组
            /// </summary>
            /// <param name="row">输入对象</param>
            /// <returns>转换结果</returns>
            internal object[] ToArray344(Tin row)
            {
                return InvokeSelectors(row, 344);
            }

            /// <summary>
            /// 将一个对象转换为 345 个元素的一维数组
            /// </summary>
            /// <param name="row">输入对象</param>
            /// <returns>转换结果</returns>
            internal object[] ToArray345(Tin row)
            {
                return InvokeSelectors(row, 345);
            }

            /// <summary>
            /// 将一个对象转换为 346 个元素的一维数组
            /// </summary>
            /// <param name="row">输入对象</param>
            /// <returns>转换结果</returns>
            internal object[] ToArray346(Tin row)
            {
                return InvokeSelectors(row, 346);
            }

            /// <summary>
            /// Output order follows f's order, so result[0] comes from f[0], and a count of zero
            /// yields an empty array.
            /// </summary>
            private object[] InvokeSelectors(Tin row, int count)
            {
                var result = new object[count];
                for (int index = 0; index < count; index++)
                {
                    // An exception from any entry propagates, and the partly filled array is never
                    // returned.
                    result[index] = f[index].Invoke(row);
                }
                return result;
            }
            #endregion
        }
    }
}
