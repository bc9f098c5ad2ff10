/*
 * Builds a 1002-slot object array from one input value, filling each slot by index.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] BuildRow1002(Tin r)
            {
                const int width = 1002;
                var values = new object[width];
                // Slots are filled in index order with one call each, so the returned array always
                // holds exactly 1002 entries.
                for (int i = 0; i < width; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
