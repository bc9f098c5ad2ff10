/*
 * Turns one Tin row into a new object array of 692 values, filled in ascending index order.
 */
using System;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// 提供非常规 Tuple 数组转换工具方法。
    /// </summary>
    public static partial class TupleArrayUtility
    {
        private sealed partial class RowSelector<Tin>
        {
            /// <summary>
            /// Sets both the array length and the loop bound, so each returned row has exactly 692
            /// slots.
            /// </summary>
            private const int ColumnCount = 692;

            /// <summary>
            /// 依次调用前 692 个字段获取方法，将 <typeparamref name="Tin"/> 实例转为弱类型数组。
            /// </summary>
            /// <param name="row">要转换的实例。</param>
            /// <returns>转换结果。</returns>
            internal object[] GetRow(Tin row)
            {
                // A fresh array is made on each call, so returned rows never share storage.
                object[] result = new object[ColumnCount];
                for (int i = 0; i < ColumnCount; i++)
                {
                    result[i] = f[i].Invoke(row);
                }
                return result;
            }
        }
    }
}
