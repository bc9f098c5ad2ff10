/*
 * Converts one input value into a 930-element object array, filling each slot from the f entry at
 * the same index, in order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray(Tin r)
            {
                var values = new object[930];
                for (var i = 0; i < values.Length; i++)
                {
                    // Slot i holds whatever f[i] returns for r.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
