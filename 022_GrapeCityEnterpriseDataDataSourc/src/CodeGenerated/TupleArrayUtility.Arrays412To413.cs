/*
 * Turns one input row into an object array of exactly 412 or 413 values, filling slot i by
 * applying entry i of f to that row.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class RowFunctionsClosure<Tin>
        {
            internal object[] ToArray412(Tin r)
            {
                var result = new object[412];
                for (int i = 0; i < result.Length; i++)
                {
                    // f must have at least as many entries as the array, or this indexing throws.
                    result[i] = f[i](r);
                }
                return result;
            }

            internal object[] ToArray413(Tin r)
            {
                var result = new object[413];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = f[i](r);
                }
                return result;
            }
        }
    }
}
