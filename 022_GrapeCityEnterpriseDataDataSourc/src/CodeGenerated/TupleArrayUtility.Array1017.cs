/*
 * Builds a fixed 1017-slot object array from one input item, filling each slot with one invocation
 * result.
 */
using System;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] SelectRow1017(Tin item)
            {
                object[] res = new Object[1017];
                for (int i = 0; i < res.Length; i++)
                {
                    // Slot i receives the result of f[i] for the same item, so output positions
                    // line up by index.
                    res[i] = f[i].Invoke(item);
                }
                return res;
            }
        }
    }
}
