/*
 * Builds a fixed 1011-element object array from one input value, filling every slot in index
 * order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ArrayBuilder<Tin>
        {
            internal object[] ToArray1011(Tin r)
            {
                var values = new object[1011];
                for(int i = 0; i < values.Length; i++)
                {
                    // Slot i holds what entry i of f returns for r, so output positions match
                    // entry positions.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
