/*
 * Turns one row into a fixed-length object array of 764 values, filling each slot by invoking the
 * matching entry of f with that row.
 */
#pragma warning disable IDE0079 // 请删除不必要的忽略，warning会阻止build操作
#pragma warning disable IDE0130
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToValueArray(Tin row)
            {
                var values = new object[764];
                for (var index = 0; index < values.Length; index++)
                {
                    // Slot index always comes from f at that same index, so the result keeps f's
                    // order.
                    values[index] = f[index].Invoke(row);
                }
                return values;
            }
        }
    }
}
#pragma warning restore IDE0079 // 请删除不必要的忽略
#pragma warning restore IDE0130
