/*
 * Builds object arrays of fixed length 210 to 214 from one input value. Entry i of each array is
 * the result of invoking f[i] on that input. All five ToArray methods share one loop and differ
 * only in the count they pass.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class SelectorArrayConverter<Tin>
        {
            private object[] InvokeSelectors(Tin r, int count)
            {
                var values = new object[count];
                for (int i = 0; i < count; i++)
                {
                    // f must have at least count elements, or indexing fails. For example,
                    // ToArray212 reads f[0] through f[211].
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] ToArray210(Tin r)
            {
                return InvokeSelectors(r, 210);
            }

            internal object[] ToArray211(Tin r)
            {
                return InvokeSelectors(r, 211);
            }

            internal object[] ToArray212(Tin r)
            {
                return InvokeSelectors(r, 212);
            }

            internal object[] ToArray213(Tin r)
            {
                return InvokeSelectors(r, 213);
            }

            internal object[] ToArray214(Tin r)
            {
                return InvokeSelectors(r, 214);
            }
        }
    }
}
