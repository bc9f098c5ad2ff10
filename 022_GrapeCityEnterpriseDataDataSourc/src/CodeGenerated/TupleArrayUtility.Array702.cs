/*
 * Builds a 702-slot object array from one input value, filling slots in index order from f.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] CreateRow702(Tin r)
            {
                var row = new object[702];
                // f must accept every index from 0 through 701.
                for (int i = 0; i < row.Length; i++)
                {
                    row[i] = f[i].Invoke(r);
                }
                return row;
            }
        }
    }
}
