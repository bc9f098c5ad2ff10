/*
 * Builds a 696-slot object array from one row, filling slot i with the result of invoking f[i] on
 * that row, in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class AccessorSet<Tin>
        {
            internal object[] ToValueArray696(Tin row)
            {
                var values = new object[696];
                for (int i = 0; i < values.Length; i++)
                {
                    // f must hold at least 696 entries, or this indexing throws
                    // IndexOutOfRangeException.
                    values[i] = f[i].Invoke(row);
                }
                return values;
            }
        }
    }
}
