/*
 * Turns one input into a 936-slot object array, filling each slot by calling the matching entry of
 * f on it.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    /// <summary>
    /// 表格转换工具
    /// </summary>
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] hdd(Tin r)
            {
                var result = new object[936];
                for (int i = 0; i < result.Length; i++)
                {
                    // Slot i always comes from f[i], so f must hold at least 936 entries.
                    result[i] = f[i](r);
                }
                return result;
            }
        }
    }
}
