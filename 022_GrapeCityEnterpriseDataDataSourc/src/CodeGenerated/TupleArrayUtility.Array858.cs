/*
 * Turns one input value into an 858-slot object array, filling each slot from the entry of f at
 * the same index applied to that value.
 */
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] had(Tin r)
            {
                // The size is fixed, so f needs an entry for every index below 858.
                var values = new object[858];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
