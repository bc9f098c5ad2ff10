/*
 * Turns one input value into an object array of 428 or 429 slots, filling each slot with the
 * result of calling the same-index entry of f on that value.
 */
#pragma warning disable IL2026
#nullable enable

using System.Linq.Expressions;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray428(Tin r)
            {
                var values = new object[428];
                // f needs at least as many entries as the array has slots, or the loop throws once
                // it indexes past the end.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] ToArray429(Tin r)
            {
                var values = new object[429];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
