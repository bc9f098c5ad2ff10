/*
 * Builds an 850-element object array from one input, filling each slot i in index order with the
 * result of invoking f[i] on that input.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// 用一个后台静态类来封装所有实例不变、纯函数风格的逻辑，以避免函数内再定义委托。
    /// 每一个gen函数生成不同元数的值数组。
    /// </summary>
    public static partial class TupleArrayUtility
    {
        private sealed partial class ValueArrayGenerator<Tin>
        {
            internal object[] GenArray850(Tin r)
            {
                var values = new object[850];
                for (int i = 0; i < values.Length; i++)
                {
                    // Index i runs 0 to 849, so f needs at least 850 entries.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
