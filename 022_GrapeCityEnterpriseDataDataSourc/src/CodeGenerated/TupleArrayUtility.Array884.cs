/*
 * Builds an 884-slot object array from one input row, filling each slot i with the value that f[i]
 * returns for that row.
 */
using System.Linq.Expressions;


namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            private const int ColumnCount = 884;

            internal object[] Project(Tin r)
            {
                var values = new object[ColumnCount];
                // Slots are filled in index order, 0 through 883.
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
