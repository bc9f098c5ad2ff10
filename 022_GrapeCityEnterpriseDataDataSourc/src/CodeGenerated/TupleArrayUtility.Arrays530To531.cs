/*
 * Builds fixed-length object arrays of 530 or 531 slots from one Tin instance, filling each slot
 * by invoking f at the same index with that instance.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// 用于将类型实例 (Tin) 按字段访问器展开为对象数组
    /// </summary>
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] Expand530(Tin r)
            {
                var values = new object[530];
                // Slot i takes the result of f[i] for r, so the array's order follows f's
                // indexing.
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] Expand531(Tin r)
            {
                // Same as Expand530 but one slot longer, so f[530] is also read.
                var values = new object[531];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
