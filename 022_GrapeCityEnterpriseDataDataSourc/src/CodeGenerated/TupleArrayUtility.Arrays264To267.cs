/*
 * Turns one input row into a fixed-length object array, with one method for each width from 264 to
 * 267. Each method fills slot i with the result of invoking f[i] on the row, so output order
 * follows f's order. Every method reads f for indexes 0 through width minus one, so f must hold at
 * least that many entries.
 */
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// DReport 会生成类型，此类用于填充数据用
    /// </summary>
    public static partial class TupleArrayUtility
    {
        private sealed partial class RowProjection<Tin>
        {
            internal object[] Project264(Tin r)
            {
                var values = new object[264];
                // The loop bound comes from the new array, so exactly 264 calls run, indexes 0 to
                // 263.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] Project265(Tin r)
            {
                var values = new object[265];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] Project266(Tin r)
            {
                var values = new object[266];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] Project267(Tin r)
            {
                var values = new object[267];
                for (int i = 0; i < values.Length; i++)
                {
                    // For the widest case, the last call made is f[266].
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
