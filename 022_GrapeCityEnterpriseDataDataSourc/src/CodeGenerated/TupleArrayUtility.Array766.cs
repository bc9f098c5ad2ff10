/*
 * Turns one input value into a fixed 766-slot object array, filling slot i from f[i] applied to
 * that value.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    using System.Linq.Expressions;

    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToRow(Tin r)
            {
                var row = new object[766];
                // The bound comes from the array length, so f needs at least 766 entries for every
                // index to resolve.
                for (int i = 0; i < row.Length; i++)
                {
                    row[i] = f[i].Invoke(r);
                }
                return row;
            }
        }
    }
}
