/*
 * Builds a 965-slot object array from a single input value, filling each slot in turn by position.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray965(Tin r)
            {
                const int columnCount = 965;
                var values = new object[columnCount];
                // Each slot is written exactly once, in ascending order, so slot 0 holds the first
                // column's value.
                for (int index = 0; index < columnCount; index++)
                {
                    values[index] = f[index](r);
                }
                return values;
            }
        }
    }
}
