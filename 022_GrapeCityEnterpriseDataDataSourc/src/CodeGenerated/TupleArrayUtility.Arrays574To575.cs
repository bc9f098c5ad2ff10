/*
 * Builds a fixed-length object array, 574 or 575 slots, from one input value, filling slot i with
 * the result of f[i] called on that value, in index order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        #region Selects

        private sealed partial class ag<Tin>
        {
            internal object[] ToArray574(Tin r)
            {
                var values = new object[574];
                // The loop runs to the array length, so f needs at least 574 entries.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i].Invoke(r);
                }
                return values;
            }

            /// <summary>
            /// Same as ToArray574 but one slot longer, so f needs 575 entries.
            /// </summary>
            internal object[] ToArray575(Tin r)
            {
                var values = new object[575];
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
