/*
 * Builds object arrays of exactly 550 or 551 values from one input, filling each slot i in order
 * with the result of invoking f[i] on it.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
#line hidden
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray550(Tin r)
            {
                var values = new object[550];
                // Slot i takes f[i]'s result, indexes 0 through 549.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] ToArray551(Tin r)
            {
                var values = new object[551];
                // Same fill as ToArray550, ending at index 550.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
#line default
    }
}
