/*
 * Builds a 912-slot object array from one input, filling each slot in index order from the
 * matching entry of f.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] SelectValues912(Tin r)
            {
                var values = new object[912];
                for (int i = 0; i < values.Length; i++)
                {
                    // Slot i receives the result invoked at index i.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
