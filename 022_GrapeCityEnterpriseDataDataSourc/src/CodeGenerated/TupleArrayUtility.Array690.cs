/*
 * Turns one input value into a fixed 690-element object array, with one slot per index.
 */
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] gtr(Tin r)
            {
                var values = new object[690];
                // Index i runs from 0 to 689, so f must accept every such index.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
