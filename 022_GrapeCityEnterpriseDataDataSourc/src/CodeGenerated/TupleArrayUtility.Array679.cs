/*
 * Builds a 679-slot object array from one input by invoking the entry at each index with that
 * input, in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] GetValues679(Tin r)
            {
                const int count = 679;
                var values = new object[count];
                for (int i = 0; i < count; i++)
                {
                    // Result slot i always takes entry i's value, so positions match one to one.
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
