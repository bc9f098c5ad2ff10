/*
 * Turns one input value into a 716-slot object row, filling each slot from the matching indexed
 * entry.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;

public static partial class TupleArrayUtility
{
    private sealed partial class ag<Tin>
    {
        internal object[] gur(Tin r)
        {
            var row = new object[716];
            for (int i = 0; i < row.Length; i++)
            {
                // Slots fill in index order, 0 through 715.
                row[i] = f[i].Invoke(r);
            }
            return row;
        }
    }
}
