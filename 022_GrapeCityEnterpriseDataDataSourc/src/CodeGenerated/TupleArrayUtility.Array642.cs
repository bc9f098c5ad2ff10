/*
 * Converts one input into a fixed-length object array of 642 elements, each slot holding the
 * result of the same-index call on that input.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToObjectArray(Tin r)
            {
                // f needs at least 642 entries, or indexing past its end throws.
                const int count = 642;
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
