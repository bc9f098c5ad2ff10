/*
 * Turns one input into an object array of 837 values by calling each of the first 837 entries of f
 * with that input, in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// 实体转换为对象数组的工具类
    /// </summary>
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToObjectArray(Tin r)
            {
                const int count = 837;
                var values = new object[count];
                for (var i = 0; i < count; i++)
                {
                    // Slot i holds the result of f[i], so the array's order matches f's order.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
