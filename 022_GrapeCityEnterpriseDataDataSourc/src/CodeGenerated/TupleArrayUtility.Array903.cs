// ReSharper disable once CheckNamespace
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class RowArraySelector<Tin>
        {
            /// <summary>
            /// Builds a 903-slot array from one row r, so f must hold at least 903 entries.
            /// </summary>
            internal object[] ToObjectArray903(Tin r)
            {
                var values = new object[903];
                for (var i = 0; i < values.Length; i++)
                {
                    // Slot i gets f[i]'s result for the same r, called in index order from 0 to
                    // 902.
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }
    }
}
