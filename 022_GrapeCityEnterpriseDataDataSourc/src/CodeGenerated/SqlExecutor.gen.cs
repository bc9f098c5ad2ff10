/*
 * Turns one input value into a 647-slot object array, where each slot holds the result of calling
 * the matching entry of f on that value.
 */
using Serilog;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToObjectArray(Tin r)
            {
                var values = new object[647];
                for (int i = 0; i < values.Length; i++)
                {
                    // Slot i takes its value from f[i], so positions in the result line up
                    // one-to-one with f.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    } //TupleArrayUtility
} //namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
