/*
 * Turns one input of type Tin into an object array of 200 to 204 elements: each fixed-size entry
 * point hands its count to one shared loop, which fills slot i by invoking entry i of f on the
 * same input.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray200(Tin r)
            {
                return InvokeConverters(r, 200);
            }

            internal object[] ToArray201(Tin r)
            {
                return InvokeConverters(r, 201);
            }

            internal object[] ToArray202(Tin r)
            {
                return InvokeConverters(r, 202);
            }

            internal object[] ToArray203(Tin r)
            {
                return InvokeConverters(r, 203);
            }

            internal object[] ToArray204(Tin r)
            {
                return InvokeConverters(r, 204);
            }

            /// <summary>
            /// Entries are invoked in index order, so for count 202, slots 0 through 201 are filled
            /// from entries 0 through 201 of f.
            /// </summary>
            private object[] InvokeConverters(Tin r, int count)
            {
                var result = new object[count];
                for (int i = 0; i < count; i++)
                {
                    result[i] = f[i].Invoke(r);
                }
                return result;
            }
        }
    }
}
