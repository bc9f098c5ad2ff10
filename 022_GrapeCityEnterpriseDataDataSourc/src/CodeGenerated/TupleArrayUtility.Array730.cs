/*
 * Turns one record into a fixed-length object array, filling each slot by index.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated;

public static partial class TupleArrayUtility
{
    private sealed partial class ag<Tin>
    {
        /// <summary>
        /// Sets the length of every array GetValues returns.
        /// </summary>
        private const int ValueCount = 730;

        internal object[] GetValues(Tin record)
        {
            var values = new object[ValueCount];
            for (int i = 0; i < ValueCount; i++)
            {
                values[i] = f[i].Invoke(record);
            }
            return values;
        }
    }
}
