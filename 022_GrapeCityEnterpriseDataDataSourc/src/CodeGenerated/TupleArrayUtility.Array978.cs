/*
 * Turns one input row into a new 978-element object array, filling the positions in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] BuildTuple(Tin row)
            {
                // The length is fixed, so every row yields an array of the same width.
                var result = new object[978];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = f[i](row);
                }
                return result;
            }
        }
    }
}
