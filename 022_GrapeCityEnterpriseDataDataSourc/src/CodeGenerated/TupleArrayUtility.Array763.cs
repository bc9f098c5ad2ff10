/*
 * Builds a 763-slot object array from one input row, where each slot holds the result of calling
 * the matching entry of f on that row.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    using System;
    using System.Collections.Concurrent;
    using static System.FormattableString;

    /// <summary>
    /// 构建指定大小的存储数组的类
    /// </summary>
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] CreateArrayOf763(Tin row)
            {
                // f must have at least 763 entries, or indexing it in the loop throws.
                const int size = 763;
                var values = new object[size];
                for (var i = 0; i < size; i++)
                {
                    // Slot i takes entry i's result, so the order of f sets the array's order.
                    values[i] = f[i].Invoke(row);
                }
                return values;
            }
        }
    }
}
