/*
 * Builds object arrays of fixed lengths 260 to 263 from one input, with each length-specific
 * method delegating to one shared helper that fills the array slot by slot.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            /// <summary>
            /// Each ToArray method differs only in the count it passes, and that count becomes the
            /// returned array's length.
            /// </summary>
            internal object[] ToArray260(Tin r)
            {
                return InvokeLeading(r, 260);
            }

            internal object[] ToArray261(Tin r)
            {
                return InvokeLeading(r, 261);
            }

            internal object[] ToArray262(Tin r)
            {
                return InvokeLeading(r, 262);
            }

            internal object[] ToArray263(Tin r)
            {
                return InvokeLeading(r, 263);
            }

            /// <summary>
            /// For count 263, slots 0 through 262 are filled in ascending order, one invocation per
            /// slot.
            /// </summary>
            private object[] InvokeLeading(Tin r, int count)
            {
                var values = new object[count];
                for (int i = 0; i < count; i++)
                {
                    values[i] = f[i].Invoke(r);
                }

                return values;
            }
        }
    }
}
