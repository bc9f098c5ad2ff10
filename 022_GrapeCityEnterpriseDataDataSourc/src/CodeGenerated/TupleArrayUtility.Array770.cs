/*
 * Turns one row into a 770-slot object array by calling each matching entry of f on that row.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray770(Tin row)
            {
                var values = new object[770];
                for (int i = 0; i < values.Length; i++)
                {
                    // Slot i gets entry i's result, so the output keeps f's order.
                    values[i] = f[i](row);
                }
                return values;
            }
        }
    }
}
