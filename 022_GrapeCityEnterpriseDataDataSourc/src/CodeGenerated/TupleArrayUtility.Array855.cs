/*
 * Turns one input value into an 855-slot object array, where each slot holds the result of
 * invoking the matching indexed entry of f on that value.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] haa(Tin r)
            {
                var values = new object[855];
                for (int i = 0; i < values.Length; i++)
                {
                    // Slot i takes the result of entry i, so the output order follows the order of
                    // f.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
