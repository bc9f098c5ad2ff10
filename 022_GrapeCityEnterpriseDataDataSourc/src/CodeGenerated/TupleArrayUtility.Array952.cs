/*
 * Turns one row into an object array of exactly 952 slots, filling each slot with the result of
 * invoking the entry of f at the same index on that row.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    using System.Linq.Expressions;
    /// <summary>
    /// Class TupleArrayUtility. 
    /// </summary>
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToObjectArray952(Tin row)
            {
                const int count = 952;
                var values = new object[count];
                for (int index = 0; index < count; index++)
                {
                    // Slot order follows index order, so position i of the result always comes
                    // from f[i].
                    values[index] = f[index].Invoke(row);
                }
                return values;
            }
        }
    }
}
