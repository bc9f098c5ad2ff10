/*
 * Turns one Tin row into an 803-slot object array, filling each slot from the matching entry of f.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            /// <summary>
            /// f must supply an entry for every index below this count.
            /// </summary>
            private const int ValueCount = 803;

            internal object[] ToValues(Tin row)
            {
                var values = new object[ValueCount];
                for (var i = 0; i < values.Length; i++)
                    values[i] = f[i].Invoke(row);
                return values;
            }
        }
    }
}
