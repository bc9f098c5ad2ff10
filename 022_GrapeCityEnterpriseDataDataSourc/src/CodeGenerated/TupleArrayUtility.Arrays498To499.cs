/*
 * Builds an object array of 498 or 499 values from one input row, filling each slot by calling the
 * matching entry of f on that row.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.SqlParse.Translator.xBaseStatement;
using GrapeCity.Enterprise.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class RowSelector498<Tin>
        {
            internal object[] Row498(Tin r)
            {
                var values = new object[498];
                // Slot i holds the result of f[i], so f needs at least 498 entries and the values
                // keep f's order.
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] Row499(Tin r)
            {
                // This works like Row498 with one more slot, so f[498] is also called.
                var values = new object[499];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
