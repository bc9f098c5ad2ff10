/*
 * Turns one row into an object array of fixed length 436 or 437 by invoking the leading entries of
 * f on that row in index order.
 */
using System;
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated {
    public static partial class TupleArrayUtility
    {
        #region Converter
        #region ToEnumerableArray
        #region Tuple[]

        #endregion//Tuple[]

        #region ValueTuple[]

        #endregion//ValueTuple[]
        #endregion//ToEnumerableArray
        #endregion//Converter

        private sealed partial class ag<Tin>
        {
            internal object[] ToArray436(Tin row)
            {
                // With 436, entries 0 through 435 of f are invoked.
                return InvokeAll(row, 436);
            }

            internal object[] ToArray437(Tin row)
            {
                return InvokeAll(row, 437);
            }

            private object[] InvokeAll(Tin row, int count)
            {
                var values = new object[count];
                for (int i = 0; i < count; i++)
                {
                    // Slot i holds the result for f[i], so the output order matches f's order.
                    values[i] = f[i].Invoke(row);
                }
                return values;
            }
        }
    }
}
