/*
 * Turns one input value into a 973-element object array, filling each slot with the result of
 * invoking the entry at the same index on it.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToObjectArrayOf973(Tin value)
            {
                var values = new object[973];
                // Slots fill in ascending order, so the entry at index 0 runs first and index 972
                // last.
                for (var index = 0; index < values.Length; index++)
                {
                    values[index] = f[index].Invoke(value);
                }
                return values;
            }
        }
    }
}
