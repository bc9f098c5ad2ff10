namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;

/// <summary>
/// Provides utility methods for working with tuple arrays
/// </summary>
public static partial class TupleArrayUtility
{
    private sealed partial class ag<Tin>
    {
        internal object[] gwl(Tin r)
        {
            // Every row yields exactly 762 slots, whatever its input.
            var values = new object[762];
            for (int i = 0; i < values.Length; i++)
            {
                // An exception here abandons the whole row.
                values[i] = f[i](r);
            }
            return values;
        }
    }
}
