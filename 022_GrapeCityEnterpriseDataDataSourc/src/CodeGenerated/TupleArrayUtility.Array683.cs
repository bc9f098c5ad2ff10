/*
 * Turns one input value into a fixed 683-element object array, filling slots in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class SelectorClosure<Tin>
        {
            internal object[] ToArray683(Tin r)
            {
                var values = new object[683];
                for (var i = 0; i < values.Length; ++i)
                {
                    // Slot i comes from entry i of f, so f must hold at least 683 entries.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
