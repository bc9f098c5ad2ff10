/*
 * Builds a fixed-width object array of 833 slots for one input value, filling each slot from the
 * matching entry of f.
 */
#nullable enable


namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// Provides utilities for converting enumerables to arrays of tuples.
    /// 提供将可枚举对象转换为元组数组的实用方法。
    /// </summary>
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ProjectRow833(Tin r)
            {
                // The width is fixed here, so f must supply an entry for every index from 0 to
                // 832.
                const int columnCount = 833;
                var row = new object[columnCount];
                for (int i = 0; i < columnCount; i++)
                {
                    // Slot i takes the result of f[i] applied to r, so the column order follows
                    // the order of f.
                    row[i] = f[i](r);
                }
                return row;
            }
        }
    }
}
