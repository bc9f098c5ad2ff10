/*
 * Turns one Tin row into a 747-slot object array, where slot i holds what f[i] returns for that
 * row.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray747(Tin row)
            {
                // The size is fixed at 747, whatever the row holds.
                var values = new object[747];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(row);
                }
                return values;
            }
        }
    }
}
