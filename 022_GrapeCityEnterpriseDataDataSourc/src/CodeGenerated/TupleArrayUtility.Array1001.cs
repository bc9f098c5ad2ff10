/*
 * Turns one input row into an object array of exactly 1001 values, one per position.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class RowProjection<Tin>
        {
            internal object[] Project(Tin r)
            {
                var values = new object[1001];
                for (int i = 0; i < values.Length; i++)
                {
                    // Slot i takes entry i of f applied to the same row, so f needs at least 1001
                    // entries.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
