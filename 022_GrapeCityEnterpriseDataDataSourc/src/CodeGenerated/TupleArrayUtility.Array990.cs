/*
 * Turns one row into a 990-element object array, filling each position from the same-index entry
 * of f.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class RowArrayBuilder<Tin>
        {
            internal object[] ToObjectArray(Tin r)
            {
                var values = new object[990];
                for (int i = 0; i < values.Length; i++)
                {
                    // f must hold at least 990 entries.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
