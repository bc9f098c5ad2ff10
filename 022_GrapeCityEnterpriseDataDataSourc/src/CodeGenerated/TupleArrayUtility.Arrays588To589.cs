/*
 * Builds an object array of the first 588 or 589 column values of one input row, filling slot by
 * slot from the matching entry of f.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        private sealed partial class ColumnExtractor<Tin>
        {
            internal object[] ExtractFirst588(Tin r)
            {
                var values = new object[588];
                for (var i = 0; i < values.Length; i++)
                {
                    // Slot i takes entry i of f applied to row r, so values keep f's order.
                    values[i] = f[i](r);
                }
                return values;
            }

            internal object[] ExtractFirst589(Tin r)
            {
                // Works like ExtractFirst588, but reads one more entry of f.
                var values = new object[589];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = f[i](r);
                }
                return values;
            }
        }
    }
}
