/*
 * Builds a fixed 1003-element object array from one input row, filling each slot in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class SelectorList<Tin>
        {
            internal object[] ToArray1003(Tin r)
            {
                var result = new object[1003];
                // The bound comes from result.Length, so the loop always covers exactly the 1003
                // allocated slots.
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = f[i](r);
                }
                return result;
            }
        }
    }
}
