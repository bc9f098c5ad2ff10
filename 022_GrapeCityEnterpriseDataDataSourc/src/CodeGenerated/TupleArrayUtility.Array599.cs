/*
 * Builds a 599-slot object array from one input row by applying the selector at each matching
 * position of f.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    // 辅助类，用于把一组列选择器应用到输入对象上并生成对象数组
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToObjectArray599(Tin r)
            {
                var values = new object[599];
                for (int i = 0; i < values.Length; i++)
                {
                    // Slot i gets f[i]'s result for r, so the output keeps the selectors' order.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
