/*
 * Builds an 872-element object array from one input row, each slot holding the Invoke result of
 * the same-index entry of f.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] SelectValues872(Tin row)
            {
                var values = new object[872];
                for (int i = 0; i < values.Length; i++)
                {
                    // Slots are filled in index order, 0 through 871.
                    values[i] = f[i].Invoke(row);
                }
                return values;
            }
        }
    }
}
