/*
 * Turns one Tin value into a fixed-size object array of 889 entries, filling the slots in index
 * order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ag<Tin>
        {
            internal object[] ToArray889(Tin r)
            {
                const int fieldCount = 889;
                var values = new object[fieldCount];
                for (int i = 0; i < fieldCount; i++)
                {
                    // Slot i holds what entry i of f returns when invoked with r.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
