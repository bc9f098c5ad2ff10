/*
 * Turns one row into a 658-slot object array, where slot i holds f[i] applied to that row.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] GetValues(Tin row)
            {
                // The size is fixed, so the loop always makes 658 calls.
                var values = new object[658];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](row);
                }
                return values;
            }
        }
    }
}
