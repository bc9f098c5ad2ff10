/*
 * Turns one input value into a fixed-length object array of 402 or 403 slots, filling each slot by
 * invoking the matching entry of f on that input.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            /// <summary>
            /// Slot i receives f[i] applied to r, so f needs at least 402 entries or indexing
            /// fails.
            /// </summary>
            internal object[] ToObjectArray402(Tin r)
            {
                var values = new object[402];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            /// <summary>
            /// Same as the 402 version with one more slot, so f needs at least 403 entries.
            /// </summary>
            internal object[] ToObjectArray403(Tin r)
            {
                var values = new object[403];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
