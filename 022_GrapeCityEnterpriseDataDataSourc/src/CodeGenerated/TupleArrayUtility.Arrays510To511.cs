/*
 * Builds a fixed-length object array, 510 or 511 slots, from one input row, filling slot i with
 * the result of calling f[i] on that row.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class RowProjector<Tin>
        {
            internal object[] Project510(Tin r)
            {
                var result = new object[510];
                for (int i = 0; i < result.Length; i++)
                {
                    // Each slot is filled in index order, so f needs at least as many entries as
                    // the array length.
                    result[i] = f[i](r);
                }
                return result;
            }

            internal object[] Project511(Tin r)
            {
                // This is the same loop as Project510, except the array has 511 slots.
                var result = new object[511];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = f[i](r);
                }
                return result;
            }
        }
    }
}
