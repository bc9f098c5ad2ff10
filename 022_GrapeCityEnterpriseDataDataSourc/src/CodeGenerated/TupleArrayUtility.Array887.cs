/*
 * Turns one row into an 887-element object array, filled slot by slot in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray887(Tin row)
            {
                var values = new object[887];
                for (int i = 0; i < values.Length; i++)
                {
                    // Slot i takes the result for index i, so f must hold at least 887 entries.
                    values[i] = f[i](row);
                }
                return values;
            }
        }
    }
}
