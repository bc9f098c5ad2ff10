/*
 * Builds an object array of exactly 542 or 543 slots from one input row, filling slot i with the
 * result of invoking f[i] on that row, in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ValueSelector<Tin>
        {
            internal object[] GetValues542(Tin r)
            {
                var values = new object[542];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            internal object[] GetValues543(Tin r)
            {
                var values = new object[543];
                // This works like GetValues542, but the loop is bounded by values.Length, so the
                // allocation size is the only difference and slot 542 is also filled.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
