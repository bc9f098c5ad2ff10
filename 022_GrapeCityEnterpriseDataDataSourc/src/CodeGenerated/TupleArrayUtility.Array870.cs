/*
 * Builds an 870-slot object array from one input, where each slot holds the result of calling
 * Invoke on the entry of f at that slot's index.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        #region Code Generated automatically.

        private sealed partial class TupleBuilder<Tin>
        {
            internal object[] ToArray870(Tin r)
            {
                var values = new object[870];
                // Slot order follows f's index order, so f must reach index 869.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }
        }

        #endregion
    }
}
