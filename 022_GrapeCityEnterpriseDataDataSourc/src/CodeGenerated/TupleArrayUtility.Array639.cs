/*
 * Turns one input r into a fixed array of 639 objects, filling each slot in order from the
 * matching entry of f.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] grs(Tin r)
            {
                var values = new object[639];
                for (var i = 0; i < values.Length; i++)
                {
                    // Slot i takes the result of f[i] called with r, so f needs at least 639
                    // entries.
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
