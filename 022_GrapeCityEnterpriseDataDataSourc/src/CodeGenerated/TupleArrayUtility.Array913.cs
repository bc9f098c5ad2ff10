/*
 * Fills a 913-slot object array for one input, slot i holding what f[i] returns when invoked on
 * that input.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// Tuple相关工具类
    /// </summary>
    public static partial class TupleArrayUtility
    {
        private sealed partial class ValueArrayClosure<Tin>
        {
            internal object[] GetValues913(Tin r)
            {
                var values = new object[913];
                for (var i = 0; i < values.Length; i++)
                {
                    // f needs at least 913 entries for this loop to finish.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
